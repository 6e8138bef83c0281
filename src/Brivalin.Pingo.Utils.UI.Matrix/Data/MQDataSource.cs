/*
 * Receives MQ messages, converts each body to XML and passes it, with the message destination as
 * its topic, to a DataConsumer. Subscribe and Unsubscribe can first rewrite the topic through
 * CustomOption. They then split it on ';' and register or remove this object with MQManager for
 * each part.
 */
using System;
using com.adaptiveMQ2.message;
using Brivalin.MQ;
using Brivalin.MQ.Imp;
using Brivalin.Pingo.Utils.UI.Matrix.Utils;
using Galvefen.Foundation.Utils.Logger;

namespace Brivalin.Pingo.Utils.UI.Matrix.Data
{
	public class MQDataSource : IMessageProcessor
	{
		DataConsumer dataConsumer;

		CustomOption customOption;

		public CustomOption CustomOption
		{
			get { return customOption; }
			set { customOption = value; }
		}

		public MQDataSource(DataConsumer dc)
		{
			dataConsumer = dc;
		}


		public void ProcessMessage(Message msg)
		{
			try
			{
				String route = msg.Destination;
				
				// The feed text is read from string field 3 of the record body, parsed into a feed
				// message and re-emitted as XML; any failure along the way is logged and the
				// message is dropped.
				string strMsg =  ((MessageRecord)msg.MessageBody).getString(3); 
				Galvefen.Message.GALVEFENFeedMessage _feedsMessage = new Galvefen.Message.GALVEFENFeedMessage();
				_feedsMessage.FromAniString(strMsg);

				string result = _feedsMessage.ToXML();

				dataConsumer.MQData(route,result);
			}
			catch (Exception ex)
			{
				LoggerManager.Instance().GetRootLogger().Error(ex, ex);
			}
		}

		public void OnEvent(int nCode)
		{
			
		}

		public string Subscribe(string topic)
		{
			string old_topic = topic;
			if (customOption != null)
			{
				topic = customOption.CustomTopicFilter(topic);
			}

            LoggerManager.Instance().GetRootLogger().Debug("topic: " + old_topic + " , " + topic);

			// For example, "a;b" subscribes "a" and "b" separately; the method returns the
			// filtered string, not the original.
			string[] topics = topic.Split(';');

			foreach (string t in topics)
			{
				LoggerManager.Instance().GetRootLogger().Debug("topic: " + t);
				MQManager.GetInstance().SubScribe(t, this);
			}
			return topic;
		}

		public void Unsubscribe(string topic)
		{
			if (customOption != null)
			{
				topic = customOption.CustomTopicFilter(topic);
			}

			// The same filter and split as Subscribe, so passing the original topic removes each
			// part that Subscribe registered.
			string[] topics = topic.Split(';');

			foreach (string t in topics)
			{
				MQManager.GetInstance().UnsubScribe(t, this);
			}
		}
	}
}
