/*
 * Plain settings objects that describe dependency injection registration. They hold the assemblies
 * to scan and a list of explicit entries, and each entry gives an instance or a type, the type to
 * register it as, and a lifetime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Calvora.Common.Extensions
{
    public class DependencyInjectionConfiguration
    {
        public IEnumerable<Assembly> AssembliesToScan { get; set; }
        public IEnumerable<DependencyInjectionType> Types { get; set; }
    }

    public class DependencyInjectionType
    {
       
        public object Instance { get; set; }
        public Type Type { get; set; }
        public Type AsType { get; set; }
        public DependencyInjectionLifetime Lifetime { get; set; }
    }
}
