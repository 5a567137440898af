/*
 * Declares the options accepted on the command line, with their short and long names, for the
 * CommandLine parser.
 */
namespace InTouch.Bootstrap.Services.Arguments;

using CommandLine;
using System;
using System.Linq;
using System.Reflection;

public class SetupArguments
{
    [Option(
        'l',
        "language",
        Required = false) ]
    public int Language { get; set; } = -1;

    [Option(
        'c',
        "cache",
        Required = false,
        Default = default)]
    public string Cache { get; set; }

    [Option(
        's',
        "scheduledAt",
        Required = false,
        Default = default)]
    public string ScheduledAt { get; set; }

    [Option(
        'q',
        "quiet",
        Required = false,
        Default = false)]
    public bool Quiet { get; set; }

    [Option(
        'r',
        "rebootIfNeeded",
        Required = false,
        Default = false)]
    public bool RebootIfNeeded { get; set; }

    public static char GetShortName(string propertyName) => GetPropertyAttribute(propertyName).ShortName.First();

    public static string GetLongName(string propertyName) => GetPropertyAttribute(propertyName).LongName;

    /// <summary>
    /// Reads the Option attribute by reflection so that quiet-mode detection uses the same names as
    /// the parser. An unknown property name throws InvalidOperationException, and GetShortName
    /// takes the first character of the short name.
    /// </summary>
    private static OptionAttribute GetPropertyAttribute(string propertyName) =>
        (typeof(SetupArguments).GetProperty(propertyName) ?? throw new InvalidOperationException()).GetCustomAttribute<OptionAttribute>();
}
