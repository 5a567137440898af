/*
 * Declares integer codes for marker colours and for circle or cross shapes.
 */
namespace PointsLib.Images.ImageProcessing;

public enum OpenCVColours { Red = 0, Blue = 1, Green = 2 }



public enum OpenCVShapes { Circle = 0, Cross = 1 }
