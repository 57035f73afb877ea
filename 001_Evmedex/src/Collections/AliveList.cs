/*
 * Groups added items into batches that close when the count reaches the maximum or when a timer
 * started by a batch's first item fires. Add and the timer callback both go through Trundle, where
 * only the caller that switches _Loading from 0 to 1 runs the loop that calls OnAdd and OnFull. In
 * _Status, bit 0x1 marks a batch ready to close and bit 0x2 marks disposal, which freezes the
 * timer and forces a last flush.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Collections
{
    public abstract class AliveList<T>: IDisposable where T : class
    {
        private readonly Timer _Timer;
        /// <summary>
        /// _Count is the open batch's size; _Loading is 1 while a caller runs Trundle's loop.
        /// </summary>
        private int _MaxCount, _Count, _Loading, _Status;
        private TimeSpan _Duration;
        private TaskCompletionSource<bool> _Source;

        protected abstract Task OnAdd(T item, bool isFirst);
        protected abstract Task OnFull(int count);

        protected AliveList(int maxCount, TimeSpan duration)
        {
            _MaxCount = maxCount;
            _Duration = duration;

            _Count = 0;
            _Loading = 0;
            _Status = 0;

            // The timer starts stopped; when it fires, it closes the batch through SetFull.
            _Timer = new Timer(o =>
            {
                (o as AliveList<T>).SetFull();
            }, this, Timeout.Infinite, Timeout.Infinite);
        }

        private void SetTimer(bool start = false)
        {
            // Once bit 0x2 is set, the timer is neither rearmed nor stopped here.
            if((_Status & 0x2) == 0)
            {
                _Timer.Change(start ? _Duration : Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }

        private void SetFull()
        {
            _Status |= 0x1;
            Trundle(null);
        }

        private void Trundle(T item, TaskCompletionSource<bool> source = null)
        {
            if(Interlocked.CompareExchange(ref _Loading, 1, 0) == 0)
            {
                while (true)
                {
                    if(item != null)
                    {
                        // OnAdd starts before the timer is armed and is awaited after, so the
                        // window counts from the batch's first item.
                        if(_Count == 0)
                        {
                            var t = OnAdd(item, true);
                            SetTimer(true);
                            t.ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            OnAdd(item, false).ConfigureAwait(false).GetAwaiter().GetResult();
                        }

                        item = null;
                        _Count += 1;

                        // With maxCount 3, the third item raises _Count to 3, stops the timer and
                        // sets 0x1, so the next pass calls OnFull(3) and resets _Count to 0.
                        if(_Count >= _MaxCount)
                        {
                            SetTimer();
                            _Status |= 0x1;
                        }
                    }
                    else if((_Status & 0x1) == 0x1)
                    {
                        _Status &= 0x2;
                        var t = OnFull(_Count);
                        _Count = 0;
                        _Status &= 0x2;
                        t.ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    else if((_Status & 0x2) == 0x2 && _Count > 0)
                    {
                        _Status |= 0x1;
                    }
                    else
                    {
                        break;
                    }
                }

                Interlocked.Exchange(ref _Loading, 0);
                // The caller that held the gate completes the source stored by Dispose, which
                // releases Dispose's wait.
                if ((source = Interlocked.Exchange(ref _Source, null)) != null)
                {
                    source.SetResult(true);
                }
            }
            else if(source != null)
            {
                source.Task.Wait();
            }
        }

        protected virtual void OnDispose() { }

        public void Add(T item)
        {
            Trundle(item);
        }

        public void SetMaxCount(int maxCount)
        {
            _MaxCount = maxCount;
        }

        public void SetDuration(TimeSpan duration)
        {
            _Duration = duration;
        }

        public void Dispose()
        {
            // The timer is stopped before 0x2 is set, because afterwards SetTimer does nothing.
            SetTimer();

            TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
            Interlocked.Exchange(ref _Source, source);
            _Status |= 0x2;

            OnDispose();
            Trundle(null, source);

            source.Task.Wait();
            _Timer.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
