// Stand-in for Plugin.StoreReview: there is no app store here, so it prints what it is asked.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReview Current { get; } = new StoreReview();
    }

    public class StoreReview
    {
        public Task RequestReview(bool testMode)
        {
            Console.WriteLine("Store: review requested");
            return Task.CompletedTask;
        }

        public void OpenStoreReviewPage(string appId)
        {
            Console.WriteLine($"Store: review page opened for {appId}");
        }
    }
}
