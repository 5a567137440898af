using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Connect.Common;
using GarviTor.General.Logging;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.DataFiles.Files.Abstracts
{
    /// <summary>
    /// This is an abstract class suitable for all data file types encompassing a range of behaviours.
    /// </summary>
    /// <remarks>
    /// A particular format will implement this abstract class to provide the complete set, or a subset, of available behaviours as required.
    /// 
    /// File type - Usually refers to a particular file format such as JSON or CSV, but could equally apply to some other type such as XML or plain text.
    /// 
    /// File purpose - A particular class of file representing a certain type of data. The data consists of a set of datum. For example, one purpose may have each datum as representing a line in the file, while another may have information at the top to be read in before the datum are read from the main body of the file.
    /// </remarks>
    public abstract class DataFile
    {
        /// <summary>
        /// Identifying string indicating what this particular file purpose is e.g. "zebworker", "shot", "GEM style" etc. Used for providing messages related to the particular derived class being used without each class function explicitly having to state the name of its class.
        /// </summary>
        public abstract string FileID { get; }

        /// <summary>
        /// Path to the data file to read/write
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Parameterized constructor 
        /// </summary>
        /// <param name="filePath" >Path to the data file to read/write</param>
        public DataFile(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Call this function to read the data in the file pointed to by the FilePath member. This will perform some commonly used validation checks as well as call the file type and file purpose functions called ReadTransformWriteDataFile in which file specific operations can be implemented.
        /// </summary>
        /// <param name="errorMessage">For when the read fails, indicates to the user the reason why.</param>
        /// <returns>Whether the reading was successful</returns>
        public bool Read(out string errorMessage)
        {
            return CommonRead(out errorMessage);
        }

        /// <summary>
        /// Call this function to write data to the file pointed to by the FilePath member.
        /// </summary>
        /// <param name="errorMessage">For when the write fails, indicates to the user the reason why.</param>
        /// <returns>Whether the writing process was successful</returns>
        public bool Write(out string errorMessage)
        {
            return CommonWrite(out errorMessage);
        }

        /// <summary>
        /// This function should contain the high level commands required for reading the file. Requires that the FilePath member has been set.
        /// </summary>
        /// <param name="errorMessage">If the reading fails, describes the issue for the user</param>
        /// <returns>Whether the reading process was successful</returns>
        protected bool CommonRead(out string errorMessage)
        {
            try
            {
                // Validation runs before the derived reader, so ReadDataFile can assume the path
                // has passed the common checks for this file purpose.
                if(!FileUtilities.ValidateFileForReading(FilePath, FileID, out errorMessage))
                    return false;

                if (!ReadDataFile(out errorMessage))
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception from validation or the derived reader becomes a false return with
                // a message naming the file purpose and path. Callers never see the exception
                // itself.
                errorMessage = "Error while reading " + FileID + " file " + FilePath + ": " + ex.Message;
                return false;
            }
            // Success needs both a true result and an empty message. A derived reader that returns
            // true but sets errorMessage still counts as a failure.
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// This function should contain the high level commands required for writing the file. Requires that the FilePath member has been set.
        /// </summary>
        /// <param name="errorMessage">If the writing fails, describes the issue for the user</param>
        /// <returns>Whether the writing process was successful</returns>
        protected bool CommonWrite(out string errorMessage)
        {
            try
            {
                // Runs before WriteDataFile so the derived writer only starts once the destination
                // has passed the common checks.
                if (!FileUtilities.ValidateFileForWriting(FilePath, FileID, out errorMessage))
                    return false;

                if (!WriteDataFile(out errorMessage))
                    return false;
            }
            catch (Exception ex)
            {
                // Exceptions are turned into a false return here, just as in CommonRead.
                errorMessage = "Error while writing " + FileID + " file " + FilePath + ": " + ex.Message;
                return false;
            }
            // As in CommonRead, a non-empty message makes the result false even after the writer
            // reported success.
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Not abstract, so a derived purpose only overrides the operations it supports. Calling an
        /// unsupported one throws, and CommonRead turns that into an error message.
        /// </summary>
        protected virtual bool ReadDataFile(out string errorMessage)
        {
            throw new NotImplementedException("Tried to use ReadDataFile method without implementing.");
        }

        protected virtual bool WriteDataFile(out string errorMessage)
        {
            throw new NotImplementedException("Tried to use WriteDataFile method without implementing.");
        }
    }

    /// <summary>
    /// Expands upon the DataFile abstract class with the addition of transformation to the data within the file.
    /// </summary>
    public abstract class TransformableDataFile : DataFile
    {
        public TransformableDataFile(string filePath) : base(filePath) { }

        public bool ReadTransformWrite(string outputFilePath, Matrix<double> transformationMatrix, out string errorMessage)
        {
            return CommonReadTransformWrite(outputFilePath, transformationMatrix, out errorMessage);
        }

        /// <summary>
        /// Single-extension convenience overload. It is true when the path matches the given
        /// extension.
        /// </summary>
        protected static bool HasMatchingFileExtension(string filePath, string fileExtension)
        {
            return HasMatchingFileExtension(filePath, new List<string>(){fileExtension});
        }

        /// <summary>
        /// True as soon as any listed extension matches. An empty list always gives false.
        /// </summary>
        protected static bool HasMatchingFileExtension(string filePath, List<string> fileExtensions)
        {
            foreach (var fileExtension in fileExtensions)
                if (General.FileHandling.FileTypeUtilities.HasFileExtension(filePath, fileExtension))
                    return true;
            return false;
        }

        /// <summary>
        /// This function should contain the high level commands required for reading, transforming and writing the file.
        /// </summary>
        /// <param name="outputFilePath">The file to write to</param>
        /// <param name="transformationMatrix">The transform to apply</param>
        /// <param name="errorMessage">Contains description of error</param>
        /// <returns>Whether the read, transform and write process was successful</returns>
        protected bool CommonReadTransformWrite(string outputFilePath, Matrix<double> transformationMatrix, out string errorMessage)
        {
            // ReadTransformWrite is set up in order to allow exporting of the transformed points without overwriting the underlying data. Here we have the check for when the input file path is the same as the destination path to avoid a read and write being carried out on the same file at the same time. If this is the case, a temporary file is created, the data read and transformed from the original file, placed into the temporary file, then finally the input file is deleted and the temporary file renamed to the original name. This function then carries out any checks needed for valid file paths before passing the previously read data, transformation matrix and file name to the derived class' method
            try
            {
                var writeFile = outputFilePath;
                // Exact string comparison only, so the same file reached through a different path
                // spelling is not treated as overwriting.
                var overWriting = (outputFilePath == FilePath);
                // The new name is placed in the output directory so the final Move stays on the
                // same volume. The loop retries until the GUID name does not already exist.
                if (overWriting)
                    while (System.IO.File.Exists(writeFile))
                        writeFile = System.IO.Path.GetDirectoryName(outputFilePath) +
                                    System.IO.Path.DirectorySeparatorChar + Guid.NewGuid() +
                                    System.IO.Path.GetExtension(outputFilePath);

                // Validation comes after the temporary name is chosen, so writeFile, not
                // outputFilePath, is the path checked for writing.
                if (!FileUtilities.ValidateFileForReading(FilePath, FileID, out errorMessage))
                    return false;

                if (!FileUtilities.ValidateFileForWriting(writeFile, FileID, out errorMessage))
                    return false;

                if (!ReadTransformWriteDataFile(writeFile, transformationMatrix, out errorMessage))
                    return false;

                // The original is deleted only after the transformed copy has been fully written.
                // If the read, transform or write fails, the source is left untouched and a stray
                // temporary file may remain.
                if (overWriting)
                {
                    // Delete must come before Move, because File.Move throws when the destination
                    // already exists.
                    System.IO.File.Delete(FilePath);
                    System.IO.File.Move(writeFile, FilePath);
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error while reading/transforming/writing " + FileID + " file " + FilePath + " ---> " + outputFilePath + ": " + ex.Message;
                return false;
            }
            return string.IsNullOrEmpty(errorMessage);
        }

        protected virtual bool ReadTransformWriteDataFile(string pathToWriteTo, MathNet.Numerics.LinearAlgebra.Matrix<double> transformationMatrix, out string errorMessage)
        {
            throw new NotImplementedException("Tried to use ReadTransformWriteDataFile method without implementing.");
        }

    }
}
