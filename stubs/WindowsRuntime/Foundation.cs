// Stand-in for the Windows Runtime (Windows.Foundation): the event handler and asynchronous
// operation types that the Bluetooth LE stand-in hands out.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask();
        TaskAwaiter<TResult> GetAwaiter();
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly Task<TResult> task;

        internal AsyncOperation(Task<TResult> task)
        {
            this.task = task;
        }

        public Task<TResult> AsTask() => task;

        public TaskAwaiter<TResult> GetAwaiter() => task.GetAwaiter();
    }
}
