// Starts the billing stand-in: dotnet run --project stubs/Billing -- PORT (serves until the process is stopped).
using System;
using System.Threading;

namespace Billing
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			new BillingServer().Start(port);
			Console.WriteLine("Billing stand-in on http://127.0.0.1:" + port + "/ (every song unpaid)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
