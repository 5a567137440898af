/*
 * Builds colour maps from a ColourMapTypes value, and can rebuild an existing map as another type
 * while keeping its neutral zone and limits. Both copy methods go through CreateColourMap, so they
 * produce the same concrete classes it does.
 */
using System;
using PointsLib.Rendering;

namespace PointsLib.ColourMaps
{
  public static class ColourMapFactory
  {
    public static ColourMap CreateColourMap(ColourMapTypes type)
    {
      switch (type)
      {
        case ColourMapTypes.EightBlock: return new Monitoring.Colour.ColourMapEightBlock();
        case ColourMapTypes.BlockedTargetCentered: return new Monitoring.Colour.ColourMapBlockedTargetCentered();
        case ColourMapTypes.Gradients: return new Monitoring.Colour.ColourMapGradients();
        case ColourMapTypes.GreyScale: return new Monitoring.Colour.ColourMapGreyScale();
        case ColourMapTypes.PPL: return new Monitoring.Colour.ColourMapPPL();
        case ColourMapTypes.DynamicGradients: return new Monitoring.Colour.ColourMapDynamicGradients();
        case ColourMapTypes.ShotcreteThickness: return new Monitoring.Colour.ColourMapShotcreteThickness();
        // Any value not listed above, including a number outside the enum, gets the blocked
        // target-centred map, the same as its own case.
        default: return new Monitoring.Colour.ColourMapBlockedTargetCentered();
      }
    }

    public static ColourMap CreateColourMapWithExistingProperties(ColourMap existingColourMap)
    {
      // Passing the map's own Type gives a fresh map of the same kind; a null map fails here when
      // Type is read.
      return CreateColourMapWithExistingProperties(existingColourMap.Type, existingColourMap);
    }

    public static ColourMap CreateColourMapWithExistingProperties(ColourMapTypes newColourMapType, ColourMap existingColourMap)
    {
      var newColourMap = CreateColourMap(newColourMapType);
      newColourMap.SetNeutralZone(existingColourMap.NeutralZone);
      // The neutral zone is set first and is left alone by ChangeLimits, which in the base class
      // rounds the limits and recomputes Range, NominalRange and Midpoint.
      newColourMap.ChangeLimits(existingColourMap.Minimum, existingColourMap.Maximum);
      return newColourMap;
    }
  }
}
