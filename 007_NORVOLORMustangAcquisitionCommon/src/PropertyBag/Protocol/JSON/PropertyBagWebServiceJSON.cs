/*
 * Exposes property bags over a JSON web contract, keyed by access token id. Bags are added and
 * removed through static methods, into one static collection shared by every instance. Each
 * request method resolves its bag with GetBag, strips an optional route prefix from the object id,
 * and then reads, writes, executes or waits for changes. Writes go through SetRecivedValueJson or
 * SetWriteCollection with JSON value encoding. The listing methods log errors and return empty
 * arrays, while the single-object methods let exceptions from the bag reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
    using log4net;

    public class PropertyBagWebServiceJSON : IPropertyBagContractJSON
    {
        private static readonly ILog log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly ILog logConsole = LogManager.GetLogger("Console");

        /// <summary>
        /// Shared by all instances and by the static AddBag and RemoveBag methods. A bag added here
        /// is visible to every later request that uses the same token id.
        /// </summary>
        internal static PropertyBagCollection propertyBagCollection = new PropertyBagCollection();

        public static void AddBag(AccessTokenInfo accessTokenInfo, IPropertyBag bag)
        {
            propertyBagCollection.Add(accessTokenInfo, bag);
        }

        public static void RemoveBag(AccessTokenInfo accessTokenInfo)
        {
            try
            {
                propertyBagCollection.Remove(accessTokenInfo);
            }
            catch (Exception ex)
            {
                // Removal failures are logged as warnings instead of being thrown.
                log.WarnFormat("[PropertyBagWebServiceJSON] Failed to remove bag '{0}', {1}", accessTokenInfo.AccessToken.TokenId, ex.Message);
            }
        }

        private static IPropertyBag GetBag(string id)
        {
            // A registered bag wins over the root fallback, so "_root" maps to the inventory only
            // when no bag is registered under that id.
            if (propertyBagCollection.TryGet(id, out var bag))
            {
                return bag;
            }

            if (id == "_root")
            {
                return PropertyBagInventory.Instance;
            }

            // Unknown ids throw here. Callers inside try blocks turn this into an empty result,
            // and the others pass it on.
            throw new InvalidOperationException("The bag [" + id + "] was not found");
        }
        
        private static Task<PropertyBagEventArgsBase[]> GetChangesAsync(string id, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // The timeout and cancellation token are passed through unchanged.
            var result = propertyBagCollection.GetChangesAsync(id, timeout, cancellationToken);
            return result;
        }

        public PropertyObjectInfo[] GetAvailableObjects(string accessTokenId, string rootonly)
        {
            try
            {
                // Only "true" in any letter case (for example "True") limits the result to
                // top-level objects. Null, blank or any other text also returns descendants.
                // Spaces are not trimmed, so " true " falls through.
                if (!string.IsNullOrWhiteSpace(rootonly) && 
                     rootonly.ToUpperInvariant() == "TRUE")
            {
                    return GetBag(accessTokenId).GetAvailableObjects();
                }

                return GetBag(accessTokenId).GetAvailableObjectsAndDescendants();
            }
            catch (Exception exception)
            {
                log.WarnFormat("[PropertyBagWebServiceJSON] Exception caught in GetAvailableObjects: {2}", accessTokenId, rootonly, exception.Message);
                // Any failure, including an unknown bag, yields an empty array instead of an
                // exception.
                return new PropertyObjectInfo[0];
            }
        }

        public PropertyObject[] GetObjectsByIds(string accessTokenId, string ids)
        {
            // This check runs before the try block, so a null list throws instead of returning an
            // empty array.
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }

            try
            {
                // Accepts comma, semicolon or pipe separators and rejoins the ids with pipes. For
                // example, "a, b;c" becomes "a|b|c".
                var trimmedIds = ids.Split(new[] { ',', ';', '|' }).Select(s => s.Trim()).ToArray();
                return GetBag(accessTokenId).FindObjects(string.Join("|", trimmedIds));
            }
            catch (Exception exception)
            {
                log.WarnFormat("[PropertyBagWebServiceJSON] Exception caught in GetObjectsByIds: {0}, {1}: {2}", accessTokenId, ids, exception.Message);
                return new PropertyObject[0];
            }
        }

        public bool ExecuteObject(string accessTokenId, string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            // The prefix match ignores case, so "/propertybag/property/execute/Start" becomes
            // "Start". Ids without the prefix pass through unchanged.
            if (id.ToUpperInvariant().StartsWith("/PROPERTYBAG/PROPERTY/EXECUTE/", StringComparison.OrdinalIgnoreCase))
            {
                id = id.Substring("/PROPERTYBAG/PROPERTY/EXECUTE/".Length);
            }

            // TimeSpan.MaxValue is passed as the timeout. Exceptions from the bag are not caught
            // here.
            return GetBag(accessTokenId).ExecuteObject<string>(id, TimeSpan.MaxValue);
        }

        public PropertyObject GetObject(string accessTokenId, string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            // Same prefix stripping as in ExecuteObject, but for the plain property route. Lookup
            // errors reach the caller.
            if (id.ToUpperInvariant().StartsWith("/PROPERTYBAG/PROPERTY/", StringComparison.OrdinalIgnoreCase))
            {
                id = id.Substring("/PROPERTYBAG/PROPERTY/".Length);
            }
            
            return GetBag(accessTokenId).FindObject(id);
        }

        public PropertyObject SetObject(string accessTokenId, string id, object value)
        {
            if (id != null)
            {
                if (id.StartsWith("/propertybag/property/", StringComparison.OrdinalIgnoreCase))
                {
                    id = id.Substring("/propertybag/property/".Length);
                }
                
                // The value must be a string, because SetRecivedValueJson casts it. Any other type
                // raises InvalidCastException.
                return SetRecivedValueJson(accessTokenId, id, value);
            }

            throw new ArgumentNullException("id");
        }

        public PropertyObject SetObjectAsGet(string accessTokenId, string id, string value)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            if (id.ToUpperInvariant().StartsWith("/PROPERTYBAG/PUT/", StringComparison.OrdinalIgnoreCase))
            {
                // Strips the PUT route prefix, then writes through the same JSON path as
                // SetObject.
                id = id.Substring("/PROPERTYBAG/PUT/".Length);
            }

            return SetRecivedValueJson(accessTokenId, id, value);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "firmware")]
        public bool SetWriteCollection(string accessTokenId, object parameter)
        {
            if (parameter != null)
            {
                // The bag is resolved before the payload is inspected, so an unknown token throws
                // even when the payload is valid.
                var bag = GetBag(accessTokenId);
                // Three payload shapes are accepted: a ready PropertyObjectIdValuePair array, a
                // PropertyObjectCollection, or a JSON string that is parsed below.
                var collection = parameter as PropertyObjectIdValuePair[];

                if (parameter is PropertyObjectCollection propertyObjectCollection)
                {
                    collection = propertyObjectCollection.Collection.ToArray();
                }

                if (collection == null)
                {
                    if (parameter is string json)
                    {
                        try
                        {
                            collection = JsonConvert.DeserializeObject<PropertyObjectIdValuePair[]>(
                                json,
                                Infrastructure.WebChannel.NewtonsoftJsonClientFormatter.Settings);
                        }
                        catch (Exception ex)
                        {
                            // A parse failure leaves collection null, so control reaches the error
                            // log after this block and the method returns false.
                            logConsole.Error("Error parsing the incoming write collection: " + parameter, ex);
                        }
                    }
                }

                if (collection != null)
                {
                    // The pairs are copied into a write collection created by this bag, which is
                    // what SetWriteCollectionAsync takes.
                    var dynamicCollection = bag.CreateWriteCollection();
                    dynamicCollection.AddRange(collection);

                    var results = new ValidationResults();
                    try
                    {
                        // The debug dump walks every pair, so it is built only when debug logging
                        // is on.
                        if (log.IsDebugEnabled)
                        {
                            var builder = new StringBuilder();
                            builder.AppendLine("g name: " + bag.Name);
                            foreach (var pair in dynamicCollection)
                            {
                                builder.AppendLine(string.Format("{0}: {1} ({2})", pair.Id, pair.Value, pair.Value?.GetType()));
                            }

                            log.Debug(builder.ToString());
                        }

                        // Values are decoded as JSON, and any validation messages are added to
                        // results.
                        var result = bag.SetWriteCollectionAsync(dynamicCollection, results, ValueEncoding.Json);
                        // Only a finished task is checked. While the task is still running, the
                        // method returns true without waiting for its outcome.
                        if (result.IsCompleted)
                        {
                            if (!result.Result)
                            {
                                logConsole.ErrorFormat("Error Setting the write collection: {0}", string.Join(Environment.NewLine, results.Select(r => r.Key + ": " + r.Message)));
                            }

                            return result.Result;
                        }
                    }
                    catch (InvalidCastException ex)
                    {
                        // Only InvalidCastException is caught here. Other exceptions from the bag
                        // leave the method.
                        logConsole.Error("Error setting the incoming write collection to the bag collection: " + parameter, ex);
                        return false;
                    }

                    return true;
                }

                // Reached when the payload is none of the accepted shapes, or when its JSON could
                // not be parsed.
                logConsole.ErrorFormat("Error Setting the write collection: parameter is not PropertyObjectIdValuePair[] ({0}): {1}", parameter.GetType(), parameter);
            }
            else
            {
                logConsole.Error("Error Setting the write collection: parameter is null");
            }
            
            return false;
        }

        public bool SetWriteCollectionAsGET(string accessTokenId, string parameter)
        {
            // The string is passed on as the payload, so it takes the JSON-string branch of
            // SetWriteCollection.
            return SetWriteCollection(accessTokenId, parameter);
        }

        public PropertyBagEventArgsBase[] GetEvents(string accessTokenId, string timeout)
        {
            // The timeout may arrive URL-escaped: for example, "00%3A00%3A30" becomes "00:00:30",
            // which is 30 seconds. Null or unparsable text falls back to one day.
            if (!TimeSpan.TryParse(Uri.UnescapeDataString((timeout ?? string.Empty)), out TimeSpan ts))
            {
                ts = TimeSpan.FromDays(1);
            }

            var result = GetChangesAsync(accessTokenId, ts, CancellationToken.None);
            // Blocks the calling thread on the task's Result until the task completes.
            return result.Result;
        }

        private static PropertyObject SetRecivedValueJson(string accessTokenId, string id, object value)
        {
            var result = GetBag(accessTokenId);
            // The cast requires a string. After the write, the object is looked up again, so the
            // caller gets the value as the bag now holds it.
            result.SetValue(id, (string)value, ValueEncoding.Json);
            return result.FindObject(id);
        }
    }
}
