/*
 * Builds an IPrerequisiteCheck for a given Prerequisite so its install state can be queried.
 */
namespace InTouch.Bootstrap.Services.PrerequisiteChecks;

public interface IPrerequisiteCheckFactory
{
    IPrerequisiteCheck CreatePrerequisiteCheck(Prerequisite prerequisite);
}
