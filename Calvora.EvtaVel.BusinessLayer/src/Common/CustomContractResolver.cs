/*
 * Makes Json.NET handle generic types that implement IList through SingleOrArrayConverter for
 * their first type argument. For those types, a converter attribute on the type is not consulted;
 * all other types use default resolution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Reflection;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public class CustomContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (typeof(IList).IsAssignableFrom(objectType) && objectType.IsGenericType)
            {
                return Activator.CreateInstance(typeof(SingleOrArrayConverter<>).MakeGenericType(objectType.GenericTypeArguments[0])) as JsonConverter;
            }
            return base.ResolveContractConverter(objectType);
        }
    }
}
