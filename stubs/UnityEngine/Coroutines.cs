// Stand-in for UnityEngine's yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation) and WWW, a real HTTP GET. Stubs.Runtime resumes the coroutines that yield
// WaitForSeconds, WaitForEndOfFrame or a WWW; any other value waits a frame.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitFor;     // what the last yield returned
        internal int waitFrame;      // the frame it was yielded in
        internal double waitUntil;   // game time for WaitForSeconds

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A scene load in progress: progress reaches 0.9 at the end of the frame after the request;
    /// from then, once allowSceneActivation is true, the scene switches at a frame's end and
    /// progress becomes 1.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int requestFrame;
        internal int readyFrame;
        internal float progressValue;

        internal AsyncOperation()
        {
        }

        public bool allowSceneActivation { get; set; } = true;

        public float progress { get { return progressValue; } }
    }

    /// <summary>
    /// A real HTTP GET. A coroutine that yields it resumes on the next frame with the reply in
    /// (the runtime waits up to the request's timeout for it); text is the body, "" on failure.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly Task<string> request;

        public WWW(string url)
        {
            request = Fetch(url);
        }

        static async Task<string> Fetch(string url)
        {
            try
            {
                return await client.GetStringAsync(url).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal void WaitDone()
        {
            request.Wait();
        }

        public string text { get { return request.IsCompleted ? request.Result : ""; } }
    }
}
