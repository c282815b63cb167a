namespace uStorage
{
    public partial class InstanceExecutor
    {
    }
}
