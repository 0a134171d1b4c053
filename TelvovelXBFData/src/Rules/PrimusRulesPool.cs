using System;
using System.Collections.Generic;



namespace Telvovel.XBF.Rules
{
   /// <summary>
   /// This class pools and shares multiple <see cref="PrimusRules"/> instances.
   /// It is intended to support server scenarios where multiple threads may
   /// need concurrent <see cref="PrimusRules"/> instances, but it is too expensive
   /// to create a separate one for each thread.
   /// </summary>
   public class PrimusRulesPool : XBObject, IRulesPool
   {
      //--------------------------------------------------------------------------------
      #region Private members
      //--------------------------------------------------------------------------------
      private Queue<IPrimusRules> _rulesQueue;
      #endregion Private members


      //--------------------------------------------------------------------------------
      #region IRulesPool Members
      //--------------------------------------------------------------------------------
      /// <summary>
      /// Get a <see cref="PrimusRules"/> instance from the pool to use.
      /// </summary>
      /// <returns></returns>
      public IPrimusRules Acquire()
      {
         // Acquire is refused once Dispose has run, because the queue is then null.
         if (IsDisposed)
         {
            throw new ObjectDisposedException(GetType().Name);
         }

         // Count is zero only when the pool was built with zero or fewer instances or after
         // disposal. The lock keeps threads calling at once from corrupting the queue.
         lock (_rulesQueue)
         if (_rulesQueue.Count > 0)
         {
            // Dequeue and re-enqueue rotate the queue, so instances are handed out round robin and
            // never leave the pool. With 2 instances, calls return A, B, A, B.
            IPrimusRules rules = _rulesQueue.Dequeue();
            _rulesQueue.Enqueue(rules);
            return rules; 
         }

         // Reached only when the pool holds no instances at all, never because every instance is
         // in use.
         throw new RulesInstanceUnavailableException("No Rules instance was available.");
      }

      /// <summary>
      /// Release a <see cref="PrimusRules"/> instance after use.
      /// </summary>
      /// <param name="rules"></param>
      public void Release(IPrimusRules rules)
      {
         // no-op
      }
      #endregion IRulesPool Members

      //--------------------------------------------------------------------------------
      #region Constuctor
      //--------------------------------------------------------------------------------
      public PrimusRulesPool(int maxRulesInstances = 1)
      {
         // A negative maxRulesInstances makes the Queue constructor throw before the loop runs.
         _rulesQueue = new Queue<IPrimusRules>(maxRulesInstances);
         for (int i = 0; i < maxRulesInstances; i++)
         {
            _rulesQueue.Enqueue(new PrimusRules(true));
         }
      }

      #endregion Constructor

      //--------------------------------------------------------------------------------
      #region Dispose methods
      //--------------------------------------------------------------------------------
      /// <summary>
      /// Clean up non-memory resources
      /// </summary>
      /// <param name="disposing"></param>
      protected override void Dispose(bool disposing)
      {
         if (!IsDisposed)
         {
            try
            {
               if (disposing)
               {
                  while (_rulesQueue.Count > 0)
                  {
                     // Every pooled instance is disposed here, including any a caller still holds,
                     // since Release never takes ownership back.
                     IPrimusRules rules = _rulesQueue.Dequeue();
                     ((IXBObject)rules).Dispose();
                  }
               }
               // Cleared even when disposing is false, so Acquire must rely on the IsDisposed
               // check above.
               _rulesQueue = null;
            }
            finally
            {
               // The base call sits in finally so IsDisposed is still set if disposing a rules
               // instance throws.
               base.Dispose(disposing);
            }
         }
      }

      #endregion
   }

}
