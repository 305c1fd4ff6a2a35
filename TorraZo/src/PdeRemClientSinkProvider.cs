using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace TorraZo
{
	/// <summary>
	/// Client channel sink that reads each response of the remote device library into
	/// memory and closes it. Mono's binary client formatter leaves the HTTP response open,
	/// which holds its connection until the client has none left.
	/// </summary>
	public class PdeRemClientSinkProvider : IClientChannelSinkProvider
	{
		private IClientChannelSinkProvider next;

		/* The provider chain of the remote library's client channel */
		public static IClientChannelSinkProvider CreateFormatterSinkProvider()
		{
			// These ServicePointManager settings apply process-wide to every HTTP connection made
			// afterwards, not only to this channel. Each request sends its body without waiting
			// for a 100-Continue reply, and small writes go out without Nagle delay.
			ServicePointManager.Expect100Continue = false;
			ServicePointManager.UseNagleAlgorithm = false;

			BinaryClientFormatterSinkProvider formatter = new BinaryClientFormatterSinkProvider();
			// This sink must sit after the formatter so that it gets the serialized response
			// stream from the transport before the formatter reads it.
			formatter.Next = new PdeRemClientSinkProvider();
			return formatter;
		}

		public IClientChannelSinkProvider Next
		{
			get { return next; }
			set { next = value; }
		}

		public IClientChannelSink CreateSink( IChannelSender channel, string url, object remoteChannelData )
		{
			// Next must already be set, because a null next here throws NullReferenceException.
			return new Sink( next.CreateSink( channel, url, remoteChannelData ) );
		}

		private class Sink : BaseChannelSinkWithProperties, IClientChannelSink
		{
			private IClientChannelSink next;

			public Sink( IClientChannelSink next )
			{
				this.next = next;
			}

			public IClientChannelSink NextChannelSink
			{
				get { return next; }
			}

			public void ProcessMessage( IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
				out ITransportHeaders responseHeaders, out Stream responseStream )
			{
				Stream response;
				next.ProcessMessage( msg, requestHeaders, requestStream, out responseHeaders, out response );

				// The whole response body is copied into memory before the network stream is
				// closed, so its connection goes back to the pool at once. The formatter then
				// reads the copy, which is rewound to the start.
				MemoryStream copy = new MemoryStream();
				response.CopyTo( copy );
				response.Close();
				copy.Position = 0;
				responseStream = copy;
			}

			public void AsyncProcessRequest( IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream )
			{
				next.AsyncProcessRequest( sinkStack, msg, headers, stream );
			}

			public void AsyncProcessResponse( IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream )
			{
				// Async responses are passed on as they arrive, without the in-memory copy made by
				// ProcessMessage.
				sinkStack.AsyncProcessResponse( headers, stream );
			}

			public Stream GetRequestStream( IMessage msg, ITransportHeaders headers )
			{
				return next.GetRequestStream( msg, headers );
			}
		}
	}
}
