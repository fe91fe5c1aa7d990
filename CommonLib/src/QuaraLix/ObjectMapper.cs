/*
 * Copies values between objects of different types by matching public instance properties with the
 * same name, case-sensitively. Map calls itself through reflection for nested objects and for
 * collection items, so an object graph is rebuilt one level at a time in new destination objects.
 * Destination properties that have no matching source or no setter keep their defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuaraLix;

public class ObjectMapper
{
    public TDestination Map<TSource, TDestination>(TSource source)
        where TDestination : new()
    {
        // A null source gives null, or the default value when TDestination is a value type.
        if (source == null) return default;

        TDestination destination = new TDestination();

        var sourceProperties = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        var destProperties = typeof(TDestination).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (var destProp in destProperties)
        {
            var sourceProp = sourceProperties.FirstOrDefault(p => p.Name == destProp.Name);
            if (sourceProp == null || !destProp.CanWrite) continue;

            object value = sourceProp.GetValue(source);

            // Handle collections
            if (value is IEnumerable sourceIenum && !(value is string))
            {
                // Get the element type of destination collection
                var elementType = destProp.PropertyType.IsArray
                    ? destProp.PropertyType.GetElementType()
                    : destProp.PropertyType.GetGenericArguments().FirstOrDefault();

                // For a generic destination, its first type argument is taken as the element type.
                // When no element type is found, the value falls through to the assignability
                // check below.
                if (elementType != null)
                {
                    // Covariance makes this cast work for sequences of reference types only. A
                    // List<int> is not an IEnumerable<object>, so it falls through and is copied
                    // only if the property types are assignable.
                    var sourceItems = sourceIenum as IEnumerable<object>;
                    if (sourceItems != null)
                    {
                        IList destCollection = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                        foreach (var item in sourceItems)
                        {
                            // Strings are added as they are. Other items are mapped using their
                            // runtime type, so a List<LineA> going into a LineB[] property turns
                            // each LineA into a new LineB.
                            var destItem = item is string ? item : typeof(ObjectMapper)
                                .GetMethod(nameof(Map), BindingFlags.Public | BindingFlags.Instance)
                                .MakeGenericMethod(item.GetType(), elementType)
                                .Invoke(this, new[] { item });
                            destCollection.Add(destItem);
                        }

                        // If destination is array, convert list to array
                        if (destProp.PropertyType.IsArray)
                        {
                            // The list is copied into a new array of the same length; for example,
                            // three mapped items fill a LineB[3].
                            Array array = Array.CreateInstance(elementType, destCollection.Count);
                            destCollection.CopyTo(array, 0);
                            destProp.SetValue(destination, array);
                        }
                        else
                        {
                            destProp.SetValue(destination, destCollection);
                        }
                        continue;
                    }
                }
            }

            // Check if types are compatible
            if (destProp.PropertyType.IsAssignableFrom(sourceProp.PropertyType))
            {
                // Assignable values are copied by reference, so a nested object whose type already
                // matches is shared between source and destination, not copied.
                destProp.SetValue(destination, value);
            }
            else if (value != null)
            {
                // If the nested map throws, for example because the destination type lacks a
                // public parameterless constructor, this property stays at its default and mapping
                // continues.
                try
                {
                    var mapped = typeof(ObjectMapper)
                    ?.GetMethod(nameof(Map), BindingFlags.Public | BindingFlags.Instance)
                    ?.MakeGenericMethod(sourceProp.PropertyType, destProp.PropertyType)
                    ?.Invoke(this, new[] { value });

                    if (mapped != null)
                        destProp.SetValue(destination, mapped);
                }
                catch
                {
                    continue;
                }
            }
        }

        return destination;
    }
}
