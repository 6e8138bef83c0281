/*
 * Receives pushed data, either as a web service string or as an MQ message with its topic.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.Data
{
	/// <summary>
	/// 接收推送数据消费者。
	/// </summary>
	public interface DataConsumer
	{
		void WebServiceData(string str);
		void MQData(string topic, string msg);
	}
}
