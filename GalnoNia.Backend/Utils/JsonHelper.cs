/*
 * Turns strings into typed values. It picks a strategy by the target type: enums go through
 * EnumHelper, generic types through a full Newtonsoft deserialization, and strings are passed
 * through. Any other type is filled by reflection from a JObject, copying property values by
 * matching name. The same reflection over the public properties of T also flattens an object into
 * a NameValueCollection for form- or query-style use.
 */
using Avalonia;
using Hypocrite.Core.Logging.Interfaces;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using GalnoNia.Backend.Extensions;
using System;
using System.Collections.Specialized;
using System.Reflection;

namespace GalnoNia.Backend.Utils
{
    public static class JsonHelper
    {
        /// <summary>
        /// Resolved again on every access. It is null when the current application is not an
        /// ApplicationBase or has no container, which is why callers use ?.
        /// </summary>
        private static ILoggingService LoggingService
            => (Application.Current as Hypocrite.Mvvm.ApplicationBase)?.Container?.Resolve<ILoggingService>();

        /// <summary>
        /// Распарсить любые сложные данные, в том числе enum
        /// </summary>
        /// <typeparam name="T">Тип данных</typeparam>
        /// <param name="result">Входящая JsonObject</param>
        /// <param name="instance">Экземпляр для создания</param>
        public static T SmartParse<T>(string result, T instance = default)
        {
            if (typeof(T).IsEnum)
            {
                // The bool result is ignored, so an unparsable enum string yields default(T),
                // usually the zero member.
                EnumHelper.EnumTryParse(result, out T theEnum);
                return theEnum;
            }

            if (typeof(T).IsGenericType)
            {
                // Generic types such as List<X> need the full deserializer, because Parse only
                // copies properties onto an existing or new object.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(result);
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)result;
            }

            try
            {
                // Only JsonReaderException is caught and logged; conversion errors raised inside
                // Parse propagate to the caller.
                return Parse<T>(JObject.Parse(result), instance);
            }
            catch (Newtonsoft.Json.JsonReaderException ex)
            {
                LoggingService?.Warn($"Error while parsing {result}", ex);
            }

            return default;
        }

        /// <summary>
        /// Парсинг данных из JObject
        /// </summary>
        /// <typeparam name="T">Тип данных</typeparam>
        /// <param name="jObject">Входящая JsonObject</param>
        /// <param name="inst">Экземпляр для создания</param>
        public static T Parse<T>(JObject jObject, T inst = default)
        {
            PropertyInfo[] pInfos = typeof(T).GetProperties();
            // When no instance is supplied, T must have a parameterless constructor. A supplied
            // instance is filled in place, and properties missing from the JSON keep their current
            // values.
            T instance = (inst != null) ? inst : (T)Activator.CreateInstance(typeof(T));

            foreach (PropertyInfo pInfo in pInfos)
            {
                // Keys must match the property name exactly, since this TryGetValue overload is
                // case-sensitive.
                if (jObject.TryGetValue(pInfo.Name, out JToken value))
                {
                    var el = value.ToObject(pInfo.PropertyType);
                    // A property without a public setter makes SetValue throw here if its name is
                    // present in the JSON.
                    pInfo.SetValue(instance, el);
                }
            }

            return instance;
        }

        /// <summary>
        /// Создание коллекции из класса
        /// </summary>
        /// <typeparam name="T">Тип класса</typeparam>
        /// <param name="instance">Входящий экземпляр класса</param>
        public static NameValueCollection GenerateCollectionFromObject<T>(T instance)
        {
            NameValueCollection outPutCollection = new NameValueCollection();
            // Reflection uses the compile-time type T, so when T is a base type, properties
            // declared only on the runtime subclass are left out.
            PropertyInfo[] pInfos = typeof(T).GetProperties();

            foreach (PropertyInfo pInfo in pInfos)
            {
                var info = pInfo.GetValue(instance);

                if (info is not null)
                {
                    // Null values are skipped, and the rest are stored as ToString() text, so
                    // number and date formats follow the current culture.
                    outPutCollection.Add(pInfo.Name, info.ToString());
                }
            }

            return outPutCollection;
        }

        /// <summary>
        /// Создание коллекции из класса, где первое слово приводится к нижнему регистру
        /// </summary>
        /// <typeparam name="T">Тип класса</typeparam>
        /// <param name="instance">Входящий экземпляр класса</param>
        public static NameValueCollection GenerateCollectionFromObjectWithLowFirst<T>(T instance)
        {
            NameValueCollection outPutCollection = new NameValueCollection();
            PropertyInfo[] pInfos = typeof(T).GetProperties();

            foreach (PropertyInfo pInfo in pInfos)
            {
                var info = pInfo.GetValue(instance);
                if (info is not null)
                {
                    // Identical to the method above, except that each name is passed through
                    // FirstCharToLowerCase before it becomes a key.
                    outPutCollection.Add(pInfo.Name.FirstCharToLowerCase(), info.ToString());
                }
            }

            return outPutCollection;
        }
    }
}
