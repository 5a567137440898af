/*
 * Declares an abstract subclass of the base association with no members.
 */
using PointsLib.Targets;

namespace PointsLib.ControlPoints.TimeAssociation
{
    public abstract class ClientControlPointTimeAssociation : ControlPointTimeAssociationBase
    {
    }
}
