/*
 * A one-way flag: once CoroutineFinished is called, Finished stays true.
 */
namespace Storage
{
    public class CoroutineFinishChecker
    {
        public bool Finished { get; private set; }

        public void CoroutineFinished()
        {
            Finished = true;
        }
    }
}
