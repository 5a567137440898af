/*
 * Header data for a ThreeDP file: a version number and a creation time that may be null.
 */
using System;

namespace PointsLib.FileTypes.ThreeDP
{
    public interface IThreeDPHeader
    {
        DateTime? CreationTime { get; }
        int Version { get; }
    }
}
