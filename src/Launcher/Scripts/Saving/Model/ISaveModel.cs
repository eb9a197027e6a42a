namespace Launcher.Scripts.Saving.Model
{
    public interface ISaveModel
    {
    }
}
