/*
 * Event data holding one IMenuChangeableObject, which is set once in the constructor.
 */
namespace TreeBuilder
{
	public class MenuChangesEventArgs
	{
		public IMenuChangeableObject Obj { get; private set; }

		public MenuChangesEventArgs(IMenuChangeableObject obj)
		{
			Obj = obj;
		}
	}
}
