namespace Calretec.Engine
{
    public static class Constants
    {
        /// <summary>Assembly name of the editor program that hosts the engine (007).</summary>
        public const string EngineAssemblyName = "Engine";
    }
}
