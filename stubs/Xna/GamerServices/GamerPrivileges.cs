// Stand-in for XNA's GamerPrivileges (Microsoft.Xna.Framework.GamerServices): the local profile
// may play online and buy content.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivileges
    {
        public bool AllowOnlineSessions
        {
            get { return true; }
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
