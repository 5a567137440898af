/*
 * Base class for probes that owns the probe's list of compensations. It keeps at most one active
 * compensation per seat when compensations are added or updated, and it picks an active one per
 * seat after JSON deserialization. XML output is write-only: derived classes write their own
 * fields through OnWriteXml and reuse WriteCompensations, while reading XML throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GarroDex.Server.ProbeManagement
{
    internal abstract class Probe : IXmlSerializable
    {
        /// <summary>
        /// This private list is what JSON serializes under "compensations". The public
        /// Compensations view is excluded from JSON and gives read-only enumeration.
        /// </summary>
        [JsonProperty("compensations", Order = 100)]
        private List<Compensation> _compensations = new List<Compensation>();

        protected Probe(string name, ProbeType type)
        {
            Name = name;
            Type = type;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public ProbeType Type { get; protected set; }
        public double ExpansionCoefficient { get; set; }
        public bool IsFavorite { get; set; }
        public string Image { get; set; }
        public bool IsReadOnly { get; set; }

        [JsonIgnore]
        public IEnumerable<Compensation> Compensations
        {
            get { return _compensations.AsEnumerable(); }
        }

        public void AddCompensation(Compensation compensation)
        {
            // The new Id is one more than the current maximum, or 0 for an empty list; for
            // example, ids 0 and 3 give 4, and removing the highest id lets that id be reused.
            compensation.Id = _compensations.Any() ? _compensations.Select(x => x.Id).Max() + 1 : 0;

            // Activating the new compensation switches off any other active one on the same seat.
            if (compensation.IsActive)
            {
                foreach (var comp in _compensations.Where(x => x.IsActive && x.Seat == compensation.Seat))
                {
                    comp.IsActive = false;
                }
            }

            _compensations.Add(compensation);
        }

        /// <summary>
        /// This does not replace the stored entry. It assumes the caller already changed an
        /// instance in the list and only deactivates the other active compensations on the same
        /// seat.
        /// </summary>
        public void UpdateCompensation(Compensation compensation)
        {
            if (compensation.IsActive)
            {
                foreach (var comp in _compensations.Where(x => x.Id != compensation.Id && x.IsActive && x.Seat == compensation.Seat))
                {
                    comp.IsActive = false;
                }
            }
        }

        public bool RemoveCompensation(long id)
        {
            // When no id matches, comp is null and Remove returns false.
            var comp = _compensations.FirstOrDefault(x => x.Id.Equals(id));
            return _compensations.Remove(comp);
        }

        public bool RemoveCompensation(Compensation compensation)
        {
            return _compensations.Remove(compensation);
        }

        /// <summary>
        /// For every seat that has compensations but none active, the one with the lowest TwoSigma
        /// is activated; for example, with 0.02 and 0.01 the 0.01 entry becomes active. Seats that
        /// already have active compensations are left unchanged.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            var seats = (SeatPosition[])Enum.GetValues(typeof(SeatPosition));
            for (int i = 0; i < seats.Length; i++)
            {
                var seat = seats[i];
                var comp = Compensations.Where(x => x.Seat == seat).FirstOrDefault(x => x.IsActive);
                if (comp == null)
                {
                    comp = Compensations.Where(x => x.Seat == seat).OrderBy(x => x.TwoSigma).FirstOrDefault();
                    if (comp != null)
                    {
                        comp.IsActive = true;
                    }
                }
            }
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            OnWriteXml(writer);
        }

        protected abstract void OnWriteXml(XmlWriter writer);

        protected void WriteCompensations(XmlWriter writer)
        {
            writer.WriteStartElement("Compensations");
            // The attribute is written with the literal value "0" whichever compensation is
            // active.
            writer.WriteAttributeString("Active_Compensation", "0");
            foreach (var comp in Compensations)
            {
                writer.WriteStartElement("Compensation");

                ((IXmlSerializable)comp).WriteXml(writer);

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
