namespace TreeBuilder
{
	/// <summary>
	/// Команда, которую можно отменить
	/// </summary>
	public abstract class UndoableAction
	{
		public abstract void Execute();
		public abstract void Undo();
	}
}
