/*
 * Loads Talker assets from the Dialogs folder through the weak-cached loader base. LoadSlaveAsync
 * uses a ShellType's enum name as the asset name.
 */
namespace TORVAVIA
{
    public class TalkerLoader : WeakCachedResourceLoader<Talker>
    {
        protected override string GetPath(string name)
        {
            return "Dialogs/" + name;
        }

        public void LoadSlaveAsync(ShellType shellType, System.Action<Talker> callback = null)
        {
            this.LoadAsync(shellType.ToString(), callback);
        }
    }
}
