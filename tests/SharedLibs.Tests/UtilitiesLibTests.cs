/*
 * Tests a set of utility helpers: pass-phrase string encryption, file-name clash policies,
 * text-to-number parsing, number stepping and binning, parsers, natural sorting, database points
 * in a set, a scheduler and an observable collection used across threads. Each test builds its own
 * inputs and checks only results it can see. The file test creates its own temporary directory and
 * removes it in a finally block. The collection test creates the collection on one thread and
 * changes it from another thread that has a synchronization context.
 */
using System.Xml.Linq;
using Utilities.Extensions;
using Utilities.Parsers;
using UtilitiesLib.Comparers;
using UtilitiesLib.Encryption;
using UtilitiesLib.Extensions;
using UtilitiesLib.Files;
using UtilitiesLib.Maths;
using UtilitiesLib.Parsers;
using UtilitiesLib.Threading;
using Xunit;

namespace SharedLibs.Tests;

public class UtilitiesLibTests
{
    [Fact]
    public void AesEncryptionWithAPassPhraseRoundTripsAndRefusesAnotherPassPhrase()
    {
        var cipherText = "measured at 12:00".Encrypt("correct horse", EncryptionMethod.AESEncryption);

        Assert.NotEqual("measured at 12:00", cipherText);
        Assert.Equal("measured at 12:00", cipherText.Decrypt("correct horse", EncryptionMethod.AESEncryption));
        // Decrypting with a different pass phrase is expected to throw a cryptographic exception
        // rather than return wrong text.
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => cipherText.Decrypt("wrong horse", EncryptionMethod.AESEncryption));
    }

    [Fact]
    public void FileNamesFollowTheClashPolicyWhenTheFileExists()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var existing = Path.Combine(directory, "scan.csv");
            // The existing scan.csv is what brings the clash policies into play, because the
            // requested name's .txt extension is replaced by csv.
            File.WriteAllText(existing, "x");

            // With IncrementFileName the result must be another path that does not exist yet.
            Assert.True(Files.TryBuildFileName(directory, "scan.txt", "csv", FileAlreadyExistsWriteAction.IncrementFileName, out string incremented, out _));
            Assert.NotEqual(existing, incremented);
            Assert.False(File.Exists(incremented));

            // With the Fail policy the call returns false and fills in an error message.
            Assert.False(Files.TryBuildFileName(directory, "scan.txt", "csv", FileAlreadyExistsWriteAction.Fail, out _, out string error));
            Assert.False(string.IsNullOrEmpty(error));

            Assert.True(Files.TryBuildFileName(directory, "new.txt", "csv", FileAlreadyExistsWriteAction.Fail, out string fresh, out _));
            Assert.Equal(Path.Combine(directory, "new.csv"), fresh);
        }
        finally
        {
            // The recursive delete also removes the files created above when an assertion fails.
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void TextIsReadAsNumbersAndVectors()
    {
        Assert.Equal(new[] { 1.5, -2.0, 3.25 }, "1.5,-2,3.25".ToDoubleArray());
        var vector = "1;2;3".ToVector3D(';');
        Assert.Equal((1.0, 2.0, 3.0), (vector.X, vector.Y, vector.Z));
        Assert.False("1,two,3".TryToDoubleArray(out _));
    }

    [Fact]
    public void NumbersStepFillBoundAndBinAsExpected()
    {
        // The step is one unit in the last shown decimal place: 1.05 becomes 1.06, and 1.99
        // becomes 2 because 0.01 carries over.
        Assert.Equal(1.06f, 1.05f.IncrementByLeastSignificantValue());
        Assert.Equal(2f, 1.99f.IncrementByLeastSignificantValue());
        // The lower bound of -347.2 goes down, away from zero, to -400.
        Assert.Equal(-400d, (-347.2).GetLowerGraphBound());

        var cells = new int[5];
        cells.Fill(7);
        Assert.Equal(new[] { 7, 7, 7, 7, 7 }, cells);

        // The value -0.5 lies below the lower limit 0, but under OutOfLimitIndependent it is still
        // counted, so the expected counts add up to all four values.
        var bins = StatisticalBinning.Binning(new[] { -0.5, 1, 3, 9 }, 5, 0, 10,
            BinLimitHandling.OutOfLimitIndependent, BinLimitHandling.HardLimit);
        Assert.Equal(new[] { 1, 1, 1, 0, 1 }, bins.Select(b => b.Count));
    }

    [Fact]
    public void TextIsReadAsTheWholeValue()
    {
        // Empty input counts as a successful parse and gives null, not an empty string.
        Assert.True(GenericParsers.GenericParser("", out string empty, out _));
        Assert.Null(empty);

        // The trailing asterisk in the format lets the " notes" text after the date be ignored.
        Assert.Equal(new DateTime(2021, 3, 15), new DateTimeFromStringParser().ParseDate("2021-03-15 notes", "yyyy-M-d*"));

        var id = Guid.NewGuid();
        Assert.Equal(id, new XElement("Range", new XAttribute("PresetGuid", id)).GetAttributeAs("PresetGuid", s => Guid.Parse(s)));

        var names = new List<string> { "scan_20230101120010", "scan_20230101120002" };
        names.Sort(new AlphanumComparator());
        Assert.Equal(new[] { "scan_20230101120002", "scan_20230101120010" }, names);
    }

    [Fact]
    public void UnsavedDatabaseObjectsStayDistinctInASet()
    {
        // Two new, unsaved points with different coordinates must both stay in the set.
        var points = new HashSet<PointsLib.PointDbXYZ> { PointsLib.PointDbXYZ.CreateNew(1, 2, 3), PointsLib.PointDbXYZ.CreateNew(4, 5, 6) };
        Assert.Equal(2, points.Count);
    }

    [Fact]
    public void SchedulerGivenAStartTimeLaterStarts()
    {
        var scheduler = new UtilitiesLib.Scheduler(TimeSpan.FromHours(1), () => { });
        // Even with a start time an hour away, Start must switch SchedulerOn on, and Stop ends the
        // scheduler before the test finishes.
        scheduler.UpdateStartTime(DateTime.Now.AddHours(1));
        scheduler.Start();
        Assert.True(scheduler.SchedulerOn);
        scheduler.Stop();
    }

    [Fact]
    public void CollectionMadeWithoutAContextCanBeChangedFromAThreadWithOne()
    {
        AsyncObservableCollection<int> collection = null;
        // A newly made thread has no synchronization context, so the collection is created without
        // one.
        var maker = new Thread(() => collection = new AsyncObservableCollection<int>());
        maker.Start();
        maker.Join();
        var raised = 0;
        collection.CollectionChanged += (s, e) => raised++;
        Exception error = null;
        var worker = new Thread(() =>
        {
            // The worker installs a plain context before Add; the test expects no exception and
            // exactly one CollectionChanged event.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try { collection.Add(1); } catch (Exception e) { error = e; }
        });
        worker.Start();
        worker.Join();

        Assert.Null(error);
        Assert.Equal(1, raised);
    }
}
