/*
 * Option set for the command-line parser, with helpers that read a property's OptionAttribute to
 * get its short or long switch; an unknown property name throws InvalidOperationException.
 */
using System;
using System.Linq;
using System.Reflection;
using CommandLine;

namespace InTouch.FullUninstallerApp.Services.Arguments;

public class UninstallToolArguments
{
    [Option('q', "quiet", Required = false, Default = false)]
    public bool Quiet { get; set; }

    [Option('l', "language", Required = false)]
    public int Language { get; set; } = -1;


    public static char GetShortName(string propertyName)
    {
        var attribute = GetPropertyAttribute(propertyName);
        return attribute.ShortName.First();
    }

    public static string GetLongName(string propertyName)
    {
        var attribute = GetPropertyAttribute(propertyName);
        return attribute?.LongName;
    }

    private static OptionAttribute GetPropertyAttribute(string propertyName) =>
        (typeof(UninstallToolArguments).GetProperty(propertyName) ??
        throw new InvalidOperationException()).GetCustomAttribute<OptionAttribute>();
}
