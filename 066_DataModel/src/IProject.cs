/*
 * Contract for a monitoring project: its name, lock state, directory, path, file extension and
 * data folder, with saving and a numeric suffix that can be added to its display name.
 */
using PointsLib;
using PointsLib.Monitoring;
using System.ComponentModel;
using UtilitiesLib;

namespace DataModel
{
    public interface IProject : INotifyPropertyChanged, IUniquelyIdentifiable
    {
        string Name { get; }
        bool IsLocked { get; } //tells us if a project can be changed
        string ProjectDirectory { get; }
        string ProjectPath { get; }
        bool IsListenerActive { get; }
        string FileExtension { get; }

        void Save();
        void AppendToProjectDisplayName(int number);
        string DataFolder { get; set; }
    }
}
