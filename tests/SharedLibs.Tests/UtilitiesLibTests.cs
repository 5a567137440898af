using UtilitiesLib.Encryption;
using UtilitiesLib.Extensions;
using UtilitiesLib.Files;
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
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => cipherText.Decrypt("wrong horse", EncryptionMethod.AESEncryption));
    }

    [Fact]
    public void FileNamesFollowTheClashPolicyWhenTheFileExists()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var existing = Path.Combine(directory, "scan.csv");
            File.WriteAllText(existing, "x");

            Assert.True(Files.TryBuildFileName(directory, "scan.txt", "csv", FileAlreadyExistsWriteAction.IncrementFileName, out string incremented, out _));
            Assert.NotEqual(existing, incremented);
            Assert.False(File.Exists(incremented));

            Assert.False(Files.TryBuildFileName(directory, "scan.txt", "csv", FileAlreadyExistsWriteAction.Fail, out _, out string error));
            Assert.False(string.IsNullOrEmpty(error));

            Assert.True(Files.TryBuildFileName(directory, "new.txt", "csv", FileAlreadyExistsWriteAction.Fail, out string fresh, out _));
            Assert.Equal(Path.Combine(directory, "new.csv"), fresh);
        }
        finally
        {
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
}
