/*
 * Stand-in for the remote host: publishes TorraZo.PdeRemCmnApi, whose calls go to the
 * device library stand-in libpde_cam_mgr.so beside this program, as the well-known
 * singleton PdeCmnApiObject.rem over HTTP with the binary formatter, on port 10020
 * unless the first argument gives another port. It runs until it is killed.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Threading;

namespace PdeRemoteServer
{
	public class PdeRemServer
	{
		public const String ObjectUri = "PdeCmnApiObject.rem";
		public const Int32 DefaultPort = 10020;

		static Int32 Main( String[] args )
		{
			Int32 port = DefaultPort;

			if( args.Length > 0 && ( !Int32.TryParse( args[0], out port ) || port < 1 || port > 65535 ))
			{
				Console.Error.WriteLine( "usage: PdeRemoteServer.exe [port]   (default {0})", DefaultPort );
				return 1;
			}

			// The singleton must live as long as the server. Mono takes a zero lease time as
			// "expire now" (not "never", as .NET does), so the lease is a century instead.
			LifetimeServices.LeaseTime = TimeSpan.FromDays( 36500 );

			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;

			IDictionary props = new Hashtable();
			props["name"] = "PdeRemoteServer";
			props["port"] = port;

			HttpServerChannel channel = new HttpServerChannel( props, provider );
			ChannelServices.RegisterChannel( channel, false );
			RemotingConfiguration.RegisterWellKnownServiceType( typeof( TorraZo.PdeRemCmnApi ),
				ObjectUri, WellKnownObjectMode.Singleton );

			Console.WriteLine( "PdeRemoteServer listening on port {0} (http://<host>:{0}/{1})", port, ObjectUri );

			// Do not read stdin: it may be closed
			Thread.Sleep( Timeout.Infinite );
			return 0;
		}
	}
}
