using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utils {
    public static class Tasks {
        public static CancellationTokenSource NewCts(ref CancellationTokenSource? cts) {
            DeleteCts(ref cts);
            cts = new CancellationTokenSource();
            return cts;
        }

        public static void DeleteCts(ref CancellationTokenSource? cts) {
            if (cts == null)
                return;

            cts.Cancel();
            cts.Dispose();
            cts = null;
        }

        public static Task NextFrame() => Task.Delay(16);

        public static Task Async(Func<Task> func) => func();

        public static async void AsyncVoid(Func<Task> func) {
            try {
                await func();
            }
            catch (Exception ex) {
                Console.WriteLine(ex);
            }
        }

        public static void DoNotAwait(this Task task) {
        }
    }
}
