namespace InTouch.Bootstrap.Services.PrerequisiteChecks;

/// <summary>
/// One check per prerequisite, made by IPrerequisiteCheckFactory.
/// </summary>
public interface IPrerequisiteCheck
{
    /// <summary>
    /// Returns true if prerequisite is installed
    /// </summary>
    bool IsInstalled();
}
