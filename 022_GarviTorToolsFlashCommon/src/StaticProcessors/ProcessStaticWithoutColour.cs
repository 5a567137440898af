/*
 * Reuses the colour processor's scan and write logic, passing null colouriser settings and null
 * image pose contents to its base constructor.
 */
using System.Collections.Generic;
using GarviTor.General.Logging;
using GarviTor.Spatial.LASZFiles;

namespace GarviTor.Tools.Flash.Common.StaticProcessors;

public class ProcessStaticWithoutColour : ProcessStaticWithColour
{
    public ProcessStaticWithoutColour(FlashProcessorSettings flashProcessorSettings, LasPointReaderArrayTimeAndIntensity reader, List<int>[] staticScansIndices, List<StaticEventProperties> staticEventProperties, Logger logger) : base(flashProcessorSettings, null, reader,
        null, staticScansIndices, staticEventProperties, logger)
    {
    }
}
