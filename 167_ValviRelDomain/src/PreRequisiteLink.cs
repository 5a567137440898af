/*
 * A stored file that an installed version runs as a prerequisite.
 */
namespace InTouch.Domain
{
    public class PreRequisiteLink : Link
    {
    }
}
