/*
 * Serves on the prefix from the first argument, or the default, until a console line arrives.
 */
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8087/yowie/";
		WebServiceStandIn service = new WebServiceStandIn(prefix);
		service.Start();
		Console.WriteLine("Web service stand-in listening on " + prefix);
		if (Console.ReadLine() == null)
		{
			Thread.Sleep(Timeout.Infinite);
		}
		service.Stop();
	}
}
