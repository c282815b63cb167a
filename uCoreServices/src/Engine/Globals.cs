namespace Engine
{
    /// <summary>
    /// Program-wide names; the logger keeps its files under the company folder of the local application data.
    /// </summary>
    public static class Globals
    {
        public static string Company = "Calretec";
    }
}
