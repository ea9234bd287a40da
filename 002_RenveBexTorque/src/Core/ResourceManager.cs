namespace RenveBex.Torque.Core
{
    public class ResourceManager
    {
        private TorqueObject _resources;
    }
}
