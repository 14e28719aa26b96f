/*
 * Defines services that are checked and run against a context, plus lookup of services by string
 * id.
 */
using System;

namespace Welvidor.WPFAPI.SimpleServices
{
	public interface IService
	{
		bool CanExecute(object context);
		object Execute(object context);

	}

	public interface IServiceProvider
	{
		IService GetService(string id);
	}
}
