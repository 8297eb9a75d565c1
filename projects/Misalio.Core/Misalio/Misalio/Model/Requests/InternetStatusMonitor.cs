/*
 * Process-wide online flag driven by the request classes. It is a BehaviorSubject starting at
 * true, so each new subscriber immediately receives the latest status.
 */
using System;
using System.Reactive.Subjects;

namespace Misalio.Misalio.Model.Requests;

class InternetStatusMonitor
{
   private static readonly BehaviorSubject<bool> _online = new BehaviorSubject<bool>(true);

   public static IObservable<bool> Online => _online;

   public static void MakeOnline()
   {
      _online.OnNext(true);
   }

   public static void MakeOffline()
   {
      _online.OnNext(false);
   }
}
