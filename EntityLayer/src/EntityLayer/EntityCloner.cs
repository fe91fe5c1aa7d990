/*
 * Copies every public property value from one object to another of the same type through
 * reflection. A static cache of property arrays per type lets repeated clones skip the reflection
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EntityLayer
{
    public class EntityCloner
    {
        static List<DictionaryEntity> propertyDictionary = new List<DictionaryEntity>();
        struct DictionaryEntity
        {
            public Type entityType;
            public PropertyInfo[] entityProperties;
        }
        /// <summary>
        /// Scans the cache linearly for the type. On a miss it reads the public properties and
        /// appends them, so later calls reuse that array.
        /// </summary>
        public static PropertyInfo[] GetProperties(Type entityType)
        {
            PropertyInfo[] properties = null;
            foreach (var dictionaryEntity in propertyDictionary.Where(p => p.entityType == entityType))
            {
                properties = dictionaryEntity.entityProperties;
            }
            if (properties == null)
            {
                properties = entityType.GetProperties();
                propertyDictionary.Add(new DictionaryEntity { entityType = entityType, entityProperties = properties });
            }
            return properties;
        }
        /// <summary>
        /// The type parameter named Entity shadows the Entity class here. It, not the runtime type,
        /// selects the properties, so subclass-only properties are skipped. A get-only property
        /// makes SetValue throw, and reference values such as byte arrays are shared rather than
        /// duplicated.
        /// </summary>
        public static void CloneProperties<Entity>(Entity from, Entity to)
        {
            foreach (var property in GetProperties(typeof(Entity)))
            {
                property.SetValue(to, property.GetValue(from));
            }
        }
    }
}
