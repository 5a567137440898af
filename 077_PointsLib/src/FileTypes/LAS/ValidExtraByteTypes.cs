/*
 * Gives each allowed LAS extra-byte data type its numeric code, 1 to 10.
 */
namespace PointsLib.FileTypes.LAS;
public enum ValidExtraByteTypes
{
  ByteType = 1,
  CharType = 2,
  UnsignedShort = 3,
  ShortType = 4,
  UnsignedInt = 5,
  IntType = 6,
  UnsignedLong = 7,
  LongType = 8,
  FloatType = 9,
  DoubleType = 10
}
