/*
 * Runs queued work units one at a time on a background thread started by the constructor. Push
 * enqueues a unit and signals the first event. Wait signals the second event and blocks until the
 * worker's finally block sets the close handle, or until the timeout expires. For each unit, the
 * context is called to prepare, execute (timed) and post-process it, and a unit that is
 * IDisposable is then disposed.
 */
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Evmedex.Collections;

internal sealed class Recirculator<T> : IRecirculator<T>
{
	#region Constructor
	public Recirculator(IRecirculatingContext<T> context)
	{
		_Context = context;
		_Queue = new ConcurrentQueue<T>();
		// Index 0 wakes the worker for queued units and index 1 asks it to stop. Both are
		// auto-reset, so each wake-up consumes the signal.
		_Events = [new EventWaitHandle(false, EventResetMode.AutoReset), new EventWaitHandle(false, EventResetMode.AutoReset)];
		var thread = new Thread(RecirculatingProc) { IsBackground = true };
		thread.Start(this);
	}
	#endregion

	#region Recirculator
	private readonly IRecirculatingContext<T> _Context;
	private readonly ConcurrentQueue<T> _Queue;
	private WaitHandle[] _Events;
	private EventWaitHandle? _CloseHandle;

	private void Recirculating()
	{
		var loop = true;
		var sw = new Stopwatch();
		_Context.Log("循环器已启动...");
		try
		{
			while (loop)
			{
				_Context.Log("等待队列命令...");
				// When both events are set, WaitAny returns the lower index, so queued units are
				// drained before a close request ends the loop.
				var index = WaitHandle.WaitAny(_Events);
				if (index == 0)
				{
					_Context.Log("队列中加入新的循环单元，循环被唤醒");
					// Drains until the queue is empty, so units pushed during processing are
					// handled in the same pass even if their signal has already been consumed.
					while (_Queue.TryDequeue(out var unit))
					{
						_Context.Prepare(unit); // 执行前准备
						sw.Restart();
						_Context.Execute(unit); // 执行单元
						sw.Stop();
						_Context.Post(unit, sw.ElapsedMilliseconds); // 执行后处理
						if (unit is IDisposable disposable)
							disposable.Dispose();
					}
					_Context.Log("队列中的循环单元已处理完毕，循环退出，等候下一次被唤醒");
				}
				else if (index == 1)
				{
					_Context.Log("收到关闭指令");
					loop = false;
				}
			}
		}
		finally
		{
			_Events[0].Dispose();
			_Events[1].Dispose();
			// _CloseHandle is assigned only in Wait, before the close event is signalled, so a
			// worker leaving through close sees it here and releases the waiting caller.
			if (_CloseHandle is not null)
				_CloseHandle.Set();
			_Context.Log("循环器已退出");
		}
	}
	#endregion

	#region IRecirculator<T>
	public void Push(T unit)
	{
		_Queue.Enqueue(unit);
		((EventWaitHandle)_Events[0]).Set();
	}

	public bool Wait(int millisecondsTimeout)
	{
		_Context.Log("不再提交循环单元，等候所有循环单元执行完成...");

		_CloseHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
		// Signals the close event and waits for the worker to set _CloseHandle. False means the
		// timeout expired first.
		var result = WaitHandle.SignalAndWait(_Events[1], _CloseHandle, millisecondsTimeout, false);
		if (result) _Context.Log($"所有循环单元已执行完成");
		else
		{
			_Queue.Clear();
			_Context.Log($"所有循环单元未执行完成，但超过设定的时间{millisecondsTimeout}毫秒，强制作业退出");
		}
		// On timeout the worker may still set _CloseHandle later, so it is disposed only after a
		// successful wait.
		if (result) _CloseHandle.Dispose();
		return result;
	}
	#endregion

	#region Recirculating
	private static void RecirculatingProc(object? state)
		=> ((Recirculator<T>)state!).Recirculating();
	#endregion
}
