// Stands in for the DSProjectData COM library (the disc-authoring project model): the project coclass interface.
namespace DSProjectData
{
	public interface CDSProjectData : IDSProjectData
	{
		bool UndoEnable { get; }
		bool RedoEnable { get; }
		void BeginUndo(string description);
		void EndUndo(int commit);
		void UndoOperation();
		void RedoOperation();
		void Clear();
	}
}
