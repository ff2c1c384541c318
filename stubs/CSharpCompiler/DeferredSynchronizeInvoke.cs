// Stand-in for the runtime-compiler library's DeferredSynchronizeInvoke: calls from other threads wait
// until ProcessQueue runs them on the thread that created it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace CSharpCompiler
{
	public class DeferredSynchronizeInvoke : ISynchronizeInvoke
	{
		readonly Thread thread = Thread.CurrentThread;
		readonly Queue<Task<object>> queue = new Queue<Task<object>>();

		public bool InvokeRequired { get { return Thread.CurrentThread != thread; } }

		public IAsyncResult BeginInvoke(Delegate method, object[] args) {
			Task<object> call = new Task<object>(() => method.DynamicInvoke(args));
			if (InvokeRequired)
				lock (queue) queue.Enqueue(call);
			else
				call.RunSynchronously();
			return call;
		}

		public object EndInvoke(IAsyncResult result) {
			try {
				return ((Task<object>)result).GetAwaiter().GetResult();
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Throw(e.InnerException);
				throw;
			}
		}

		public object Invoke(Delegate method, object[] args) { return EndInvoke(BeginInvoke(method, args)); }

		public void ProcessQueue() {
			while (true) {
				Task<object> call;
				lock (queue) {
					if (queue.Count == 0) return;
					call = queue.Dequeue();
				}
				call.RunSynchronously();
			}
		}
	}
}
