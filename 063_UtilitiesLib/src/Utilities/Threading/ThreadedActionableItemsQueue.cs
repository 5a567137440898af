/*
 * Runs a given action on queued items, in order, on one background thread. Add enqueues an item
 * and signals an AutoResetEvent; the worker then wakes, drains the queue and waits again. An
 * exception from the action is logged and ends that drain, leaving later items for the next
 * signal.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

using UtilitiesLib.Logs;

namespace Utilities.Threading
{
  public sealed class ThreadedActionableItemsQueue<T> : IDisposable
  {
    private readonly AutoResetEvent s_ThreadStop;
    private readonly ConcurrentQueue<T> s_ItemQueue;
    private readonly Thread s_ActionThread;
    private readonly Action<T> s_Action;

    public ThreadedActionableItemsQueue(Action<T> action)
    {
      // Created signalled, so the worker's first wait returns at once.
      s_ThreadStop = new AutoResetEvent(true);
      s_ItemQueue = new ConcurrentQueue<T>();
      s_Action = action;
      s_ActionThread = new Thread(HandleItems);
      s_ActionThread.IsBackground = true;
      s_ActionThread.Start();
    }

    public void Add(T item)
    {
      CheckThread();
      s_ItemQueue.Enqueue(item);
      // An AutoResetEvent holds one signal, so several Adds before the worker wakes still lead to
      // a single drain that covers all their items.
      s_ThreadStop.Set();
    }

    private void CheckThread()
    {
      if (!s_ActionThread.IsAlive)
      {
        s_ActionThread.Start();
      }
    }

    private void HandleItems()
    {
      while (true)
      {
        s_ThreadStop.WaitOne();

        try
        {
          while (true)
          {
            T item;
            if (!s_ItemQueue.TryDequeue(out item))
            {
              break;
            }

            s_Action(item);
          }
        }
        catch (Exception e)
        {
          Logger.Log("Thread could not perform action " + e.Message, "ThreadedActionableItemsQueue", ApplicationLogType.Error);
          ExceptionLogger.ReportAndLogException(e, false);
        }
      }
    }

    public void Dispose()
    {
      if (s_ActionThread.IsAlive)
      {
        s_ActionThread.Abort();
      }
      s_ThreadStop.Dispose();
    }
  }
}
