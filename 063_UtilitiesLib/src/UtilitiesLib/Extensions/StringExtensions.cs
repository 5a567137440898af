/*
 * Extension helpers on string for file and folder naming, e-mail and IP validation, hashing,
 * number and vector parsing, enum lookup by description, and display formatting. Helpers that look
 * at the disk query it on each call, and only IncrementDirectoryNameIfExistsAndCreate creates
 * anything. Encrypt and Decrypt pass through to the passphrase overloads of EncryptionMethods, so
 * text encrypted by one decrypts with the other only under the same passphrase and method.
 */
using MathsLib;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Utilities.Attributes;
using UtilitiesLib.Encryption;

namespace UtilitiesLib.Extensions
{
    public static class StringExtensions
    {
        public static bool NotNullOrEmpty(this string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        public static bool NotNullOrWhitespace(this string text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// A missing parent directory returns false before File.Exists; a bare file name has an
        /// empty directory part and goes straight to File.Exists against the working directory.
        /// </summary>
        public static bool DoesFileExist(this string text)
        {
            var directory = Path.GetDirectoryName(text);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                return false;
          
            if (!File.Exists(text))
                return false;
            
            return true;
        }

        /// <summary>
        /// Uses the invalid path characters rather than the file name ones, so separators pass and
        /// whole paths are accepted.
        /// </summary>
        public static bool IsValidFolderName(this string text)
        {
            char[] invalidChars = Path.GetInvalidPathChars();
            return !text.Any(x => invalidChars.Contains(x));
        }

        public static bool IsExistingFolderName(this string text)
        {
            return Directory.Exists(text);
        }

        /// <summary>
        /// overwrite true returns true without looking at the disk.
        /// </summary>
        public static bool CanLegallyWriteFile(this string filepath, bool overwrite=false)
        {
            if (overwrite)
                return true;

            return !DoesFileExist(filepath);
        }

        public static bool IsValidFileName(this string text)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            return !text.Any(x => invalidChars.Contains(x));
        }

        /// <summary>
        /// Removes each character the platform forbids in file names; on Windows "a:b?.txt" becomes
        /// "ab.txt".
        /// </summary>
        public static string RemoveInvalidFileNameCharacters(this string text)
        {
            foreach(var c in Path.GetInvalidFileNameChars())
            {
                text = text.Replace(c.ToString(), "");
            }

            return text;
        }

        /// <summary>
        /// Returns the path unchanged if no file exists there, otherwise tries " (1)", " (2)" and
        /// so on before the extension until a free name turns up, so an existing report.csv yields
        /// report (1).csv; nothing is created.
        /// </summary>
        public static string IncrementFilenameIfExists(this string filePath)
        {
            // Holds the folder plus the bare file name, e.g. C:\out\report for C:\out\report.csv.
            string directory = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
            string extension = Path.GetExtension(filePath);
            int n = 1;
            var newFilePath = filePath;
            while(File.Exists(newFilePath))
            {
                newFilePath = directory + $" ({n++})" + extension;
            }

            return newFilePath;
        }

        /// <summary>
        /// Creates the first free name found by IncrementDirectoryNameIfExists and returns it.
        /// </summary>
        public static string IncrementDirectoryNameIfExistsAndCreate(this string directory)
        {
            var newDirectory = IncrementDirectoryNameIfExists(directory);
            Directory.CreateDirectory(newDirectory);

            return newDirectory;
        }

        /// <summary>
        /// Cuts the parent path off the front and trims separators, so C:\data\run gives run.
        /// </summary>
        public static string GetHeadFolderName(this string directory)
        {
            var rootDirectory = Path.GetDirectoryName(directory);
            return directory.Substring(rootDirectory.Length).Trim(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Same numbering as IncrementFilenameIfExists, applied to the last folder name: if
        /// C:\data\run exists the result is C:\data\run (1), then (2); a free name comes back
        /// rebuilt from parent and name.
        /// </summary>
        public static string IncrementDirectoryNameIfExists(this string directory)
        {
            var rootDirectory = Path.GetDirectoryName(directory);
            var name = directory.GetHeadFolderName();
            int n = 1;
            var newDirectory = Path.Combine(rootDirectory, name);
            while (Directory.Exists(newDirectory))
            {
                newDirectory = Path.Combine(rootDirectory, name + $" ({n++})");
            }

            return newDirectory;
        }

        public static bool IsValidEmailAddress(this string text)
        {
            return text.NotNullOrEmpty() && new EmailAddressAttribute().IsValid(text);
        }

        public static bool IsValidEmailAddressList(this string text, char delimiter = ',')
        {
            if(text.NotNullOrEmpty())
            {
                if(!text.Replace(" ", "").Split(delimiter).Any(x => !x.IsValidEmailAddress()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of text followed by salt with SHA-256 and returns 64 lowercase
        /// hex characters.
        /// </summary>
        public static string GetHashedString(this string text, string salt="")
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                Encoding enc = Encoding.UTF8;
                byte[] hashedBytes = sha256Hash.ComputeHash(enc.GetBytes(text + salt));
                var hashedText = new StringBuilder();
                foreach(var b in hashedBytes)
                {
                    hashedText.Append(b.ToString("x2"));
                }

                return hashedText.ToString();
            }
        }

        public static SecureString ToSecureString(this string text)
        {
            // Null or empty input gives an empty SecureString that is not made read-only, unlike
            // the filled one below.
            if (string.IsNullOrEmpty(text))
                return new SecureString();

            SecureString secureString = new SecureString();
            foreach (char c in text)
                secureString.AppendChar(c);
            secureString.MakeReadOnly();

            return secureString;
        }

        /// <summary>
        /// Only a leading sign and a decimal point are allowed, in invariant culture: "-1.5"
        /// parses, while "1,234.5", "1e3" and text with surrounding spaces fail.
        /// </summary>
        public static bool TryParseFormatNeutral(this string numberString, out double value)
        {
            return double.TryParse(numberString, 
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, 
                CultureInfo.InvariantCulture, 
                out value);
        }

        /// <summary>
        /// The invariant attempt comes first so "1.5" reads as 1.5 even where the current culture
        /// uses '.' for thousands; only then are current-culture default styles tried, which take
        /// "1,5" as 1.5 under a comma-decimal culture.
        /// </summary>
        public static bool TryParseMultiFormat(this string numberString, out double value )
        {
            value = 0;

            if (TryParseFormatNeutral(numberString, out value))
                return true;

            if (double.TryParse(numberString, out value))
                return true;

            return false;
        }

        public static bool IsValidIPAddress(this string ipAddress)
        {
            // IPAddress.TryParse also accepts shortened forms such as "10.1" and IPv6 text, so the
            // three-dot check rejects those shortened forms and IPv6 text without dots.
            if(IPAddress.TryParse(ipAddress, out _))
            {
                return ipAddress.Where(x => x.Equals('.')).Count() == 3;
            }

            return false;
        }

        /// <summary>
        /// A field carrying a DescriptionAttribute matches only by its description, other fields
        /// only by name; with no match it returns false and enumValue keeps its value.
        /// </summary>
        public static bool EnumValueFromDescription<T>(this string description, ref T enumValue)
        {
            var enumType = typeof(T);
            if (!enumType.IsEnum)
                throw new ArgumentException("Argument is of an incorrect type", "enumValue");

            foreach (var field in enumType.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (attribute != null)
                {
                    if (attribute.Description == description)
                    {
                        enumValue = (T)field.GetValue(null);
                        return true;
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        enumValue = (T)field.GetValue(null);
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool EnumValueFromTranslatedDescription<T>(this string translatedDescription, ref T enumValue) where T : struct
        {
            var enumType = typeof(T);
            if (!enumType.IsEnum)
                throw new ArgumentException("Argument is of an incorrect type", "enumValue");

            var localizedAssembly = Assembly.GetAssembly(enumType);
            // The enum type must carry ResourceLocationAttribute giving the resource base name in
            // the enum's own assembly; without it this line throws.
            var resourceManager = new ResourceManager(((ResourceLocationAttribute)enumType.GetCustomAttribute(typeof(ResourceLocationAttribute))).ResourceLocation, localizedAssembly);

            foreach (var field in enumType.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(TranslatableDescriptionAttribute)) as TranslatableDescriptionAttribute;

                if (attribute != null)
                {
                    // Each caption is looked up in the current UI culture, so the text matches
                    // only the translation for the thread's present language.
                    if (resourceManager.GetString(attribute.CaptionName, Thread.CurrentThread.CurrentUICulture) == translatedDescription)
                    {
                        enumValue = (T)field.GetValue(null);
                        return true;
                    }
                }
                else
                {
                    if (field.Name == translatedDescription)
                    {
                        enumValue = (T)field.GetValue(null);
                        return true;
                    }
                }
            }

            return false;
        }

        public static string AppendNewLine(this string currentText, string toAppend)
        {
            if (currentText == null)
                currentText = "";

            // A null or empty current text takes toAppend with no leading newline; "a" plus "b"
            // gives "a", NewLine, "b".
            return currentText + (currentText == "" ? "" : Environment.NewLine) + toAppend;
        }

        public static string Encrypt(this string plainText, string passPhrase, EncryptionMethod encryptionMethod)
        {
            return EncryptionMethods.Encrypt(encryptionMethod,
                                             plainText,
                                             passPhrase);
        }

        public static string Decrypt(this string cipherText, string passPhrase, EncryptionMethod encryptionMethod)
        {
            return EncryptionMethods.Decrypt(encryptionMethod,
                                             cipherText,
                                             passPhrase);
        }

        /// <summary>
        /// The plaintext exists as an ordinary string before it is copied into the SecureString.
        /// </summary>
        public static SecureString DecryptToSecureString(this string cipherText, string passPhrase, EncryptionMethod encryptionMethod)
        {
            return Decrypt(cipherText, passPhrase, encryptionMethod).ToSecureString();
        }

        public static string MakePathForwardSlash(this string filepath)
        {
            return filepath.Replace("\\", "/");
        }

        public static string MakePathBackwardSlash(this string filepath)
        {
            return filepath.Replace("/", "\\");
        }

        public static string UppercaseFirst(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        public static string AddQuotesIfContainsComma(this string text)
        {
            if(text.Contains(','))
            {
                return "\"" + text + "\"";
            }

            return text;
        }

        /// <summary>
        /// Unless the delimiter is a space, spaces are removed first; empty entries are dropped, so
        /// "1, ,2" gives {1, 2} and "," gives an empty array, while any entry double.TryParse
        /// rejects in the current culture throws FormatException.
        /// </summary>
        public static double[] ToDoubleArray(this string text, char delimiter = ',')
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException(nameof(text));

            double[] doubleArray = null;

            if (delimiter != ' ')
            {
                text = text.Replace(" ", "");
            }

            var stringArray = text.Split(new char[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);

            if (stringArray != null)
            {
                doubleArray = stringArray
                            .Select(x =>
                            {
                                if (!double.TryParse(x, out var item))
                                {
                                    throw new FormatException("A parameter in the string argument is not a valid double");
                                }
                                return item;
                            }).ToArray();
            }
            else
            {
                throw new FormatException("No valid parameters could be found");
            }

            return doubleArray;
        }

        public static bool TryToDoubleArray(this string text, out double[] value, char delimiter = ',')
        {
            try
            {
                value = text.ToDoubleArray(delimiter);
            }
            catch(ArgumentNullException)
            {
                value = null;
            }
            catch(FormatException)
            {
                value = null;
            }

            return value != null;
        }

        public static Vector3d ToVector3D(this string text, char delimiter = ',')
        {
            // Trims bracket characters from both ends, so "(1, 2, 3)" and "[1,2,3]" both give
            // three numbers; any other count throws ArgumentException.
            double[] parameters = text.Trim(new char[] { '(', ')', '{', '}', '[', ']', '<', '>'}).ToDoubleArray(delimiter);

            if (parameters.Length != 3)
            {
                throw new ArgumentException("There are an incorrect number of parameters in the string argument to be able to create a coordinate");
            }

            return new Vector3d(parameters[0],
                                parameters[1],
                                parameters[2]);
        }

        public static Vector3d[] ToVector3Ds(this string text, char coordinateDelimiter = ',', char vectorDelimiter = ';')
        {
            text = text ?? string.Empty;

            // Splits on vectorDelimiter first, so "(1,2,3);(4,5,6)" gives two vectors; null or
            // empty text gives an empty array.
            return text.Split(new char[] { vectorDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(x => x.ToVector3D(coordinateDelimiter))
                       .ToArray();
        }

        /// <summary>
        /// Without DisplayAdditionalPrecision the value is rounded or padded to exactly the
        /// minimum: "2.34567" with 2 gives "2.35". With it, places already in the text are kept
        /// once they reach the minimum and otherwise padded, so "2.5" with 3 gives "2.500";
        /// unparsable text comes back unchanged.
        /// </summary>
        public static string DecimalPlaceFormatter(this string numeric, int minimumPrecisionInDecimalPlaces, bool DisplayAdditionalPrecision)
        {
            if (decimal.TryParse(numeric, out decimal result))
            {
                if(!DisplayAdditionalPrecision)
                {
                    return result.ToString("F" + minimumPrecisionInDecimalPlaces.ToString());
                }
                else
                {
                    // Counts characters after the first '.'; a leading '.' or no '.' counts as
                    // zero places.
                    int decimalPlaceCount = numeric.IndexOf('.') > 0 
                                            ? numeric.Length - (numeric.IndexOf('.') + 1)
                                            : 0;
                    if(decimalPlaceCount >= minimumPrecisionInDecimalPlaces)
                    {
                        return result.ToString();
                    }
                    else
                    {
                        return result.ToString("F" + minimumPrecisionInDecimalPlaces.ToString());
                    }
                }
            }

            return numeric;
        }

        /// <summary>
        /// Normalises an absolute path to its full, upper-case form without trailing separators
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string NormalisePath(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return path;

            Uri uri = null;

            // Only text forming an absolute URI is normalised, e.g. c:\data\sub\ becomes
            // C:\DATA\SUB; relative paths come back unchanged, and a drive root like C:\ ends as
            // C: after the trim.
            if (Uri.TryCreate(path, UriKind.Absolute, out uri))
                return Path.GetFullPath(uri.LocalPath)
                           .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           .ToUpperInvariant();

            return path;
        }

        /// <summary>
        /// Gets bytes from string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] GetBytes(this string value)
        {
            // Characters outside ASCII become '?' bytes.
            return Encoding.ASCII.GetBytes(value);
        }
    }
}
