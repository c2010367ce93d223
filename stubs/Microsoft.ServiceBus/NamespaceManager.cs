// Stand-in for Microsoft.ServiceBus.NamespaceManager (WindowsAzure.ServiceBus, not served here).
// No Service Bus server runs here: the namespace named by a connection string's Endpoint is kept
// in this process, with its topics and subscriptions (see Messaging.cs).
using System;
using Microsoft.ServiceBus.Messaging;

namespace Microsoft.ServiceBus
{
    public class NamespaceManagerSettings
    {
        public TimeSpan OperationTimeout { get; set; } = TimeSpan.FromMinutes(1);
    }

    public class NamespaceManager
    {
        private readonly ServiceBusNamespace m_namespace;

        private NamespaceManager(ServiceBusNamespace ns)
        {
            m_namespace = ns;
        }

        /// <summary>
        /// Nothing here reads Settings, so OperationTimeout has no effect, whereas the real
        /// NamespaceManager applies it to its service calls.
        /// </summary>
        public NamespaceManagerSettings Settings { get; } = new NamespaceManagerSettings();

        public static NamespaceManager CreateFromConnectionString(string connectionString)
        {
            return new NamespaceManager(ServiceBusNamespace.Get(connectionString));
        }

        public bool TopicExists(string path)
        {
            lock (m_namespace)
                return m_namespace.Topics.ContainsKey(path);
        }

        public TopicDescription CreateTopic(TopicDescription description)
        {
            lock (m_namespace)
            {
                if (m_namespace.Topics.ContainsKey(description.Path))
                    throw new MessagingEntityAlreadyExistsException("Topic " + description.Path + " exists already.");
                m_namespace.Topics[description.Path] = new Topic(description);
            }
            return description;
        }

        public bool SubscriptionExists(string topicPath, string name)
        {
            lock (m_namespace)
                return m_namespace.GetTopic(topicPath).Subscriptions.ContainsKey(name);
        }

        /// <summary>
        /// Returns void here, unlike the real CreateSubscription(topicPath, name), which returns
        /// the new SubscriptionDescription.
        /// </summary>
        public void CreateSubscription(string topicPath, string name)
        {
            lock (m_namespace)
            {
                Topic topic = m_namespace.GetTopic(topicPath);
                if (topic.Subscriptions.ContainsKey(name))
                    throw new MessagingEntityAlreadyExistsException("Subscription " + topicPath + "/" + name + " exists already.");
                topic.Subscriptions[name] = new Subscription();
            }
        }
    }
}
