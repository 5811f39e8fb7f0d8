/*
 * Resolves repository types through the service provider of one dependency-injection scope, on top
 * of the assembly-based provider.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class RepositoryProvider : AssembliesRepositoryProvider
{
	protected IServiceScope? _scope;

	protected RepositoryProvider(List<Assembly> assemblies) : base(assemblies)
	{
	}

	public RepositoryProvider(List<Assembly> assemblies, IServiceScope scope) : base(assemblies)
	{
		_scope = scope!;
	}

	protected override object? Resolve(Type type)
	{
		// GetService returns null for an unregistered type; with the protected constructor, _scope
		// stays null until it is set.
		return _scope!.ServiceProvider.GetService(type);
	}

}
