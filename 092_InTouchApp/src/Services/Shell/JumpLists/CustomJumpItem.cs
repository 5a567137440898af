/*
 * Holds one stored jump-list entry as nullable strings. JumpListController turns each entry into a
 * shell task.
 */
namespace InTouch.App.Services.Shell.JumpLists
{
    public class CustomJumpItem
    {
        public string? Title { get; set; }
        public string? Description { get; set; }
        public string? ExeArgument { get; set; }
        public string? Category { get; set; }
        public string? Icon { get; set; }
    }
}
