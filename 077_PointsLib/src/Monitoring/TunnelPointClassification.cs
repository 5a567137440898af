/*
 * Classifies tunnel points as floor, face, tunnel or discarded, numbered from 1.
 */
namespace PointsLib.Monitoring;

public enum TunnelPointClassification { Floor = 1, Face = 2, Tunnel = 3, Discarded = 4 }
