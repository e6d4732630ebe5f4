/*
 * Stores a working directory string that callers set through SetWorkingDirectory.
 */
namespace HyperTouch
{
    public class TileManager
    {
        private string WorkingDirectory;

        public void SetWorkingDirectory(string dir)
        {
            WorkingDirectory = dir;
        }
    }
}
