/*
 * Holds one editable name, used as one of a teleport entrance's exits, with "<Enter Name>" as the
 * starting placeholder.
 */
namespace Buildistic
{
    public class ExitLocator
    {
        protected string exitName;

        public ExitLocator()
        {
            this.exitName = "<Enter Name>";
        }

        public ExitLocator(string name)
        {
            this.exitName = name;
        }

        public string Name
        {
            get { return exitName; }
            set { exitName = value; }
        }
    }
}
