/*
 * A visitor over layer update policies. Accept takes a visitor, whose Visit overloads cover three
 * policies: clear the selection, retain it, or do not refresh. A new policy needs a new overload
 * here and in every visitor.
 */
namespace UserInterfaceLibrary._3DViewer
{
    public interface ILayerUpdateBehaviour
    {
        public void Accept(ILayerUpdateBehaviourVisitor visitor);
    }

    public interface ILayerUpdateBehaviourVisitor
    {
        public void Visit(ClearSelectionOnUpdate behaviour);

        public void Visit(RetainSelectionOnUpdate behaviour);
        public void Visit(NoRefreshOnUpdate behaviour);
    }
}
