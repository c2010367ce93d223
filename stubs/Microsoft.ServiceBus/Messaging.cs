// Stand-in for Microsoft.ServiceBus.Messaging (WindowsAzure.ServiceBus, not served here): topics,
// subscriptions and brokered messages of a namespace kept in this process. A message sent to a
// topic is copied to each of its subscriptions and handed to the OnMessage callback there;
// messages older than their TimeToLive are dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.ServiceBus.Messaging
{
    public class MessagingException : Exception
    {
        public MessagingException(string message) : base(message) { }
    }

    public class MessagingEntityAlreadyExistsException : MessagingException
    {
        public MessagingEntityAlreadyExistsException(string message) : base(message) { }
    }

    public class MessagingEntityNotFoundException : MessagingException
    {
        public MessagingEntityNotFoundException(string message) : base(message) { }
    }

    public class TopicDescription
    {
        public TopicDescription(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public TimeSpan DefaultMessageTimeToLive { get; set; } = TimeSpan.MaxValue;
        /// <summary>
        /// AutoDeleteOnIdle is only stored in this stub, so an idle topic is never deleted, whereas
        /// the service deletes a topic that stays idle for that span.
        /// </summary>
        public TimeSpan AutoDeleteOnIdle { get; set; } = TimeSpan.MaxValue;
    }

    public class BrokeredMessage
    {
        private readonly byte[] m_body;
        private Subscription m_subscription;

        public BrokeredMessage(Stream messageBodyStream)
        {
            MemoryStream ms = new MemoryStream();
            messageBodyStream.CopyTo(ms);
            m_body = ms.ToArray();
        }

        public string ContentType { get; set; }
        public TimeSpan TimeToLive { get; set; } = TimeSpan.MaxValue;
        public DateTime EnqueuedTimeUtc { get; private set; }

        public T GetBody<T>()
        {
            // Any T other than Stream throws in this stub, whereas the library deserializes other
            // body types with DataContractSerializer. Each call here also returns a fresh stream,
            // while the library lets the body be read only once.
            if (typeof(T) != typeof(Stream))
                throw new InvalidOperationException("Only stream bodies are kept here.");
            return (T)(object)new MemoryStream(m_body, false);
        }

        /// <summary>Removes the message from its subscription.</summary>
        public void Complete()
        {
            if (m_subscription == null)
                throw new InvalidOperationException("The message was not received.");
            lock (m_subscription)
                m_subscription.Unsettled.Remove(this);
        }

        internal BrokeredMessage CopyFor(Subscription subscription, DateTime enqueuedUtc)
        {
            return new BrokeredMessage(new MemoryStream(m_body)) { ContentType = ContentType, TimeToLive = TimeToLive, EnqueuedTimeUtc = enqueuedUtc, m_subscription = subscription };
        }
    }

    public class TopicClient
    {
        private readonly ServiceBusNamespace m_namespace;
        private readonly string m_path;

        private TopicClient(ServiceBusNamespace ns, string path)
        {
            m_namespace = ns;
            m_path = path;
        }

        public bool IsClosed { get; private set; }

        public static TopicClient CreateFromConnectionString(string connectionString, string path)
        {
            return new TopicClient(ServiceBusNamespace.Get(connectionString), path);
        }

        public Task SendAsync(BrokeredMessage message)
        {
            if (IsClosed)
                throw new ObjectDisposedException("TopicClient");
            List<Subscription> subscriptions;
            Topic topic;
            lock (m_namespace)
            {
                topic = m_namespace.GetTopic(m_path);
                subscriptions = new List<Subscription>(topic.Subscriptions.Values);
            }
            if (message.TimeToLive > topic.Description.DefaultMessageTimeToLive)
                message.TimeToLive = topic.Description.DefaultMessageTimeToLive;
            DateTime now = DateTime.UtcNow;
            foreach (Subscription s in subscriptions)
                s.Deliver(message.CopyFor(s, now));
            return Task.FromResult(0);
        }

        public Task CloseAsync()
        {
            IsClosed = true;
            return Task.FromResult(0);
        }
    }

    public class SubscriptionClient
    {
        private readonly Subscription m_subscription;
        private Action<BrokeredMessage> m_callback;

        private SubscriptionClient(Subscription subscription)
        {
            m_subscription = subscription;
        }

        public bool IsClosed { get; private set; }

        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicPath, string name)
        {
            ServiceBusNamespace ns = ServiceBusNamespace.Get(connectionString);
            // This stub looks up the subscription when the client is created and throws at once if
            // it is missing. The library creates the client without contacting the service.
            lock (ns)
            {
                Subscription s;
                if (!ns.GetTopic(topicPath).Subscriptions.TryGetValue(name, out s))
                    throw new MessagingEntityNotFoundException("Subscription " + topicPath + "/" + name + " not found.");
                return new SubscriptionClient(s);
            }
        }

        /// <summary>Hands every waiting and every later message of the subscription to the callback, on the thread pool.</summary>
        public void OnMessage(Action<BrokeredMessage> callback)
        {
            // This stub never completes a message when the callback returns, unlike the library's
            // default AutoComplete. It also runs each message on its own task instead of one at a
            // time, as the default MaxConcurrentCalls of 1 would.
            m_callback = callback;
            m_subscription.Listen(this);
        }

        public void Close()
        {
            IsClosed = true;
            m_subscription.Listen(null);
        }

        internal void Receive(BrokeredMessage message)
        {
            if (!IsClosed && DateTime.UtcNow - message.EnqueuedTimeUtc <= message.TimeToLive)
                Task.Run(() => m_callback(message));
        }
    }

    internal class Subscription
    {
        internal readonly List<BrokeredMessage> Unsettled = new List<BrokeredMessage>();
        private SubscriptionClient m_listener;

        internal void Deliver(BrokeredMessage message)
        {
            SubscriptionClient listener;
            lock (this)
            {
                Unsettled.Add(message);
                listener = m_listener;
            }
            listener?.Receive(message);
        }

        internal void Listen(SubscriptionClient listener)
        {
            List<BrokeredMessage> waiting;
            lock (this)
            {
                m_listener = listener;
                waiting = new List<BrokeredMessage>(Unsettled);
            }
            if (listener != null)
                waiting.ForEach(listener.Receive);
        }
    }

    internal class Topic
    {
        internal Topic(TopicDescription description)
        {
            Description = description;
        }

        internal readonly TopicDescription Description;
        internal readonly Dictionary<string, Subscription> Subscriptions = new Dictionary<string, Subscription>(StringComparer.OrdinalIgnoreCase);
    }

    internal class ServiceBusNamespace
    {
        private static readonly Dictionary<string, ServiceBusNamespace> s_namespaces = new Dictionary<string, ServiceBusNamespace>(StringComparer.OrdinalIgnoreCase);

        internal readonly Dictionary<string, Topic> Topics = new Dictionary<string, Topic>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The namespace of the connection string's Endpoint ("Endpoint=sb://name/;SharedAccessKeyName=...").</summary>
        internal static ServiceBusNamespace Get(string connectionString)
        {
            string endpoint = null;
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Endpoint", StringComparison.OrdinalIgnoreCase))
                    endpoint = part.Substring(eq + 1).Trim().TrimEnd('/');
            }
            if (string.IsNullOrEmpty(endpoint))
                throw new ArgumentException("The connection string has no Endpoint.", nameof(connectionString));
            lock (s_namespaces)
            {
                ServiceBusNamespace ns;
                if (!s_namespaces.TryGetValue(endpoint, out ns))
                    s_namespaces[endpoint] = ns = new ServiceBusNamespace();
                return ns;
            }
        }

        internal Topic GetTopic(string path)
        {
            Topic topic;
            if (!Topics.TryGetValue(path, out topic))
                throw new MessagingEntityNotFoundException("Topic " + path + " not found.");
            return topic;
        }
    }
}
