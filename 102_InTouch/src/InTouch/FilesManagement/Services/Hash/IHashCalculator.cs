using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace InTouch.FilesManagement.Services.Hash;

/// <summary>
/// What HashCalculator offers its callers.
/// </summary>
public interface IHashCalculator
{
    string ShaHashFromFile(string filePath);
    string ShaHash(byte[] bytes);
    string ShaHashEncoded(byte[] bytes);
    Guid ShaGuidFromWord(string word);
}
