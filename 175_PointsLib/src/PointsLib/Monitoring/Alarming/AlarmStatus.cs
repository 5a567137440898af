/*
 * Models an alarm's state as one of two cases. The untriggered case carries only the alarm. The
 * triggered case carries the alarm, a level byte and the points that caused the trigger. Instances
 * come from the static NewSUntriggered and NewSTriggered factories, because the nested case
 * constructors are internal. The shared properties and the explicit IAlarmStatus members read the
 * case fields through pattern matches, and an untriggered status reports level 0 and an empty
 * point sequence. Equality and hashing combine the case with each of its fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;


using PointsLib.Monitoring;

#nullable enable

namespace PointsLib.Monitoring.Alarming;

/// <summary>
/// Represents the status of an alarm
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class AlarmStatus : IEquatable<AlarmStatus>, IStructuralEquatable, IAlarmStatus
{
    /// <summary>
    /// The internal constructor stops outside code from deriving new cases, so every instance is
    /// SUntriggered or STriggered. Tag, Alarm and GetHashCode rely on this by treating anything
    /// that is not triggered as untriggered.
    /// </summary>
    internal AlarmStatus() { }

    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static AlarmStatus NewSUntriggered(IAlarm item) => new AlarmStatus.SUntriggered(item);
    public bool IsSUntriggered => this is AlarmStatus.SUntriggered;

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static AlarmStatus NewSTriggered(IAlarm item1, byte item2, IEnumerable<IDisplacedPoint> item3) => new AlarmStatus.STriggered(item1, item2, item3);
    public bool IsSTriggered => this is AlarmStatus.STriggered;
    /// <summary>
    /// Tag is 0 for SUntriggered and 1 for STriggered, matching the case indices in the UnionCase
    /// attributes.
    /// </summary>
    public int Tag => (this is AlarmStatus.STriggered) ? 1 : 0;
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AlarmStatus, string>>(new PrintfFormat<FSharpFunc<AlarmStatus, string>, Unit, string, string, AlarmStatus>("%+A")).Invoke(this);

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash;
        if (this is AlarmStatus.SUntriggered untriggered)
        {
            // The hash is seeded with the tag (0 here, 1 for the triggered case), so the two cases
            // start from different values.
            hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, untriggered.item) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        AlarmStatus.STriggered triggered = (AlarmStatus.STriggered)this;
        hash = 1;
        // Triggered fields are folded last to first: points, then level, then alarm. The level
        // byte is added directly rather than hashed. For example, with seed 1 the first step gives
        // -1640531527 + h(points) + 64 + 0.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, triggered.item3) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (triggered.item2 + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, triggered.item1) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// A pair of different cases falls to the default arm and is unequal. Within a case, the alarm
    /// and the point sequence are compared through the supplied comparer, and the level is compared
    /// with ==.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp) => (obj is AlarmStatus other) && ((this, other) switch
    {
        (AlarmStatus.SUntriggered thisUntriggered, AlarmStatus.SUntriggered objUntriggered) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisUntriggered.item, objUntriggered.item),
        (AlarmStatus.STriggered thisTriggered, AlarmStatus.STriggered objTriggered) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisTriggered.item1, objTriggered.item1) && thisTriggered.item2 == objTriggered.item2 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisTriggered.item3, objTriggered.item3),
        _ => false
    });

    /// <summary>
    /// The alarm
    /// </summary>
    public IAlarm Alarm => this switch
    {
        AlarmStatus.STriggered triggered => triggered.item1,
        _ => ((AlarmStatus.SUntriggered)this).item
    };

    /// <summary>
    /// The alarm level of this triggered alarm (0 if not triggered)
    /// </summary>
    public byte AlarmLevel => this switch
    {
        AlarmStatus.STriggered triggered => triggered.item2,
        _ => 0
    };

    /// <summary>
    /// Is the alarm triggered
    /// </summary>
    public bool IsTriggered => this switch
    {
        AlarmStatus.STriggered => true,
        _ => false
    };

    /// <summary>
    /// The points that caused the triggering (i.e. the points responsible for the alarm being in the state it is in). Should be empty if the alarm is not triggered
    /// </summary>
    public IEnumerable<IDisplacedPoint> TriggeringPoints => this switch
    {
        AlarmStatus.STriggered triggered => triggered.item3,
        _ => SeqModule.Empty<IDisplacedPoint>()
    };

    /// <summary>
    /// Describes the current status (diagnostic purposes)
    /// </summary>
    public string StatusDescriptor => "";
    /// <summary>
    /// The explicit IAlarmStatus members give the same answers as the public properties of the same
    /// names.
    /// </summary>
    IAlarm IAlarmStatus.Alarm => Alarm;
    byte IAlarmStatus.AlarmLevel => this switch
    {
        AlarmStatus.STriggered triggered => triggered.item2,
        _ => 0
    };
    bool IAlarmStatus.IsTriggered => this is AlarmStatus.STriggered;
    IEnumerable<IDisplacedPoint> IAlarmStatus.TriggeringPoints => this switch
    {
        AlarmStatus.STriggered triggered => triggered.item3,
        _ => SeqModule.Empty<IDisplacedPoint>()
    };
    string IAlarmStatus.StatusDescriptor => "";

    /// <summary>
    /// Uses the F# generic equality helpers rather than a caller-supplied comparer. It checks the
    /// alarm, then the level, then the points, stopping at the first mismatch.
    /// </summary>
    public bool Equals(AlarmStatus? obj) => obj is not null && ((this, obj) switch
    {
        (AlarmStatus.SUntriggered thisUntriggered, AlarmStatus.SUntriggered objUntriggered) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisUntriggered.item, objUntriggered.item),
        (AlarmStatus.STriggered thisTriggered, AlarmStatus.STriggered objTriggered) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisTriggered.item1, objTriggered.item1)
            ? (thisTriggered.item2 == objTriggered.item2)
                ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisTriggered.item3, objTriggered.item3)
                : false
            : false,
        _ => false
    });
    /// <summary>
    /// Null and non-AlarmStatus arguments return false before the typed Equals is reached.
    /// </summary>
    public sealed override bool Equals(object? obj) => (obj as AlarmStatus is var other && other is not null) ? Equals(other) : false;

    /// <summary>
    /// Untriggered case: holds only the alarm, exposed as Item.
    /// </summary>
    [Serializable]
    public class SUntriggered : AlarmStatus
    {
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public IAlarm Item => this.item;
        internal readonly IAlarm item;
        internal SUntriggered(IAlarm item) { this.item = item; }
    }

    /// <summary>
    /// Triggered case: Item1 is the alarm, Item2 the level returned by AlarmLevel, and Item3 the
    /// points returned by TriggeringPoints.
    /// </summary>
    [Serializable]
    public class STriggered : AlarmStatus
    {
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public IAlarm Item1 => this.item1;
        internal readonly IAlarm item1;
        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        public byte Item2 => this.item2;
        internal readonly byte item2;
        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        public IEnumerable<IDisplacedPoint> Item3 => this.item3;
        internal readonly IEnumerable<IDisplacedPoint> item3;
        /// <summary>
        /// The point sequence is stored as passed in, not copied into a collection. A lazy sequence
        /// is therefore evaluated again each time it is enumerated through TriggeringPoints.
        /// </summary>
        internal STriggered(IAlarm item1, byte item2, IEnumerable<IDisplacedPoint> item3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
    }
}
