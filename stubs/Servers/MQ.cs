// Stand-in for the MQ client (com.adaptiveMQ2 message and topic matching, Brivalin.MQ manager):
// an in-process broker. SubScribe/UnsubScribe register a processor for a topic; Publish hands a
// message to every processor with a matching subscribed topic (once per processor), in publish order,
// on a background dispatch thread as a real broker's callbacks would come.
//
// Topics: levels separated by '.' or '/', compared without case. In a pattern, a level "*" matches
// exactly one level, and a level ">" or "#" matches all remaining levels (one or more).
//   a.b.c matches a.*.c, a.>, a.# and A.B.C; not a.*, a.b.c.d, a.b.c.>
//
// Message record fields: 0 = destination, 1 = sequence number, 2 = publish time
// (yyyy-MM-dd HH:mm:ss.fff), 3 = the message's ani string (see FeedMessages.cs).
//
// Feed replay: on the first subscription, if "mqfeed.txt" lies beside the program
// (AppDomain base directory), a background thread plays it once, line by line:
//     delayMs<TAB>topic<TAB>aniString
// waiting delayMs before publishing each line; blank lines and lines starting with '#' are skipped.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace com.adaptiveMQ2.message
{
    public class Message
    {
        public string Destination { get; set; }

        public object MessageBody { get; set; }
    }

    public class MessageRecord
    {
        private readonly string[] fields;

        public MessageRecord(params string[] fields)
        {
            this.fields = fields ?? new string[0];
        }

        public string getString(int index)
        {
            return index >= 0 && index < fields.Length ? fields[index] : null;
        }
    }
}

namespace com.adaptiveMQ2.utils
{
    public class Utils
    {
        /// <summary>Whether topic a matches pattern (wildcards as described at the top of the file).</summary>
        public static bool matchDestination(string a, string pattern)
        {
            if (a == null || pattern == null)
            {
                return false;
            }
            char[] seps = new char[] { '.', '/' };
            string[] x = a.Split(seps);
            string[] p = pattern.Split(seps);
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == ">" || p[i] == "#")
                {
                    return x.Length > i;
                }
                if (i >= x.Length)
                {
                    return false;
                }
                if (p[i] != "*" && !string.Equals(p[i], x[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return x.Length == p.Length;
        }
    }
}

namespace Brivalin.MQ
{
    using com.adaptiveMQ2.message;

    public interface IMessageProcessor
    {
        void ProcessMessage(Message msg);

        void OnEvent(int nCode);
    }

    public class MQManager
    {
        private static readonly object sync = new object();
        private static MQManager instance;

        private readonly List<KeyValuePair<string, IMessageProcessor>> subscriptions =
            new List<KeyValuePair<string, IMessageProcessor>>();
        private readonly BlockingCollection<Message> queue = new BlockingCollection<Message>();
        private long sequence;
        private bool started;

        public static MQManager GetInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new MQManager();
                }
                return instance;
            }
        }

        public void SubScribe(string topic, IMessageProcessor processor)
        {
            lock (subscriptions)
            {
                if (IndexOf(topic, processor) < 0)
                {
                    subscriptions.Add(new KeyValuePair<string, IMessageProcessor>(topic, processor));
                }
                if (!started)
                {
                    started = true;
                    Thread dispatch = new Thread(Dispatch);
                    dispatch.IsBackground = true;
                    dispatch.Start();
                    Imp.FeedReplay.Start(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mqfeed.txt"));
                }
            }
        }

        public void UnsubScribe(string topic, IMessageProcessor processor)
        {
            lock (subscriptions)
            {
                int i = IndexOf(topic, processor);
                if (i >= 0)
                {
                    subscriptions.RemoveAt(i);
                }
            }
        }

        /// <summary>Queues a message whose text is the given ani string for the topic's subscribers.</summary>
        public void Publish(string topic, string aniString)
        {
            Message msg = new Message();
            msg.Destination = topic;
            msg.MessageBody = new MessageRecord(topic, Interlocked.Increment(ref sequence).ToString(),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), aniString);
            queue.Add(msg);
        }

        private int IndexOf(string topic, IMessageProcessor processor)
        {
            for (int i = 0; i < subscriptions.Count; i++)
            {
                if (subscriptions[i].Value == processor
                    && string.Equals(subscriptions[i].Key, topic, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private void Dispatch()
        {
            foreach (Message msg in queue.GetConsumingEnumerable())
            {
                List<IMessageProcessor> targets = new List<IMessageProcessor>();
                lock (subscriptions)
                {
                    foreach (KeyValuePair<string, IMessageProcessor> s in subscriptions)
                    {
                        if (!targets.Contains(s.Value)
                            && com.adaptiveMQ2.utils.Utils.matchDestination(msg.Destination, s.Key))
                        {
                            targets.Add(s.Value);
                        }
                    }
                }
                foreach (IMessageProcessor p in targets)
                {
                    try
                    {
                        p.ProcessMessage(msg);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("MQ: processor failed: " + ex.Message);
                    }
                }
            }
        }
    }
}

namespace Brivalin.MQ.Imp
{
    /// <summary>Plays a feed file into the broker (format at the top of the file).</summary>
    public static class FeedReplay
    {
        public static void Start(MQManager manager, string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            Thread t = new Thread(() => Play(manager, path));
            t.IsBackground = true;
            t.Start();
        }

        private static void Play(MQManager manager, string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(new char[] { '\t' }, 3);
                if (parts.Length < 3)
                {
                    continue;
                }
                int delay;
                if (int.TryParse(parts[0].Trim(), out delay) && delay > 0)
                {
                    Thread.Sleep(delay);
                }
                manager.Publish(parts[1].Trim(), parts[2]);
            }
        }
    }
}
