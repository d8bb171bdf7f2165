using System;
using System.Threading;

using DalvoTra.Data;
using DalvoTra.Remoting.TCP;
using DalvoTra.DataGenerator.Engine.RemotingSupport;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// The remote engine server: runs the engine's sessions for clients such as the console
	/// program started with -e HOST:PORT. It listens on the port given as the first argument
	/// (CxTCPCommunicatorServer.DEFAULT_LISTENER_PORT otherwise) until the process ends.
	/// </summary>
	internal class CxEngineServer
	{
		static void Main(string[] args)
		{
			// The provider plug-ins are in Connectivity beside the program, as for the console.
			CxConnectionImplDesc.ProvidersDirectory = CxConnectionImplDesc.ProvidersDirectory.Replace("DataGenerator\\", "");
			int port = args.Length > 0 ? int.Parse(args[0]) : CxTCPCommunicatorServer.DEFAULT_LISTENER_PORT;
			new CxTCPCommunicatorServer(new CxTCPCommunicator(new CxBOACreator()), port).Start();
			Console.WriteLine("Engine server listening on port " + port + ".");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
