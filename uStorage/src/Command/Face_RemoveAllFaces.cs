namespace uStorage.Command
{
    /// <summary>
    /// Убрать лица со всех обьектов в БД
    /// </summary>
    public class Face_RemoveAllFaces : BaseCommand
    {
        public Face_RemoveAllFaces() : base(null) { }
        internal override void ExecuteCore()
        {
            // Removes faces from every object in the library.
            executor.Faces_RemoveAllFaces();
        }
    }
}
