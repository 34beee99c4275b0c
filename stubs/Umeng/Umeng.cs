// Stand-in for the Umeng analytics SDK: each call is logged, nothing is sent anywhere.
using System;

namespace Umeng
{
    public static class GA
    {
        public static void StartLevel(string level)
        {
            Console.WriteLine("Umeng: StartLevel " + level);
        }
    }

    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Console.WriteLine("Umeng: StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }
    }
}
