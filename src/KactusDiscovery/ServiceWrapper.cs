namespace KactusDiscovery
{
	using System.ServiceModel;

	/// <summary>
	/// Opens a T channel to the application server at net.tcp://{host}:{port}/{T's name}.
	/// Closing or aborting the channel releases its factory too.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string host, string port)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
			Channel = factory.CreateChannel();
			((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
		}
	}
}
