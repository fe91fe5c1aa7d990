/*
 * Turns transaction heads, body lines, product codes and images into request models and exchanges
 * them as JSON with a remote HTTP API, then maps the replies back into entities. Each method joins
 * the configured base address with an endpoint path from the transaction configuration object and
 * fills {placeholder} segments or query values, usually including the selected company id. The add
 * and modify methods choose the create or update endpoint by whether the head id is empty. On a
 * successful create they write the returned id into the head and its lines, and on failure they
 * keep the response text in ErrorMessage. Synchronous methods block on the asynchronous HttpClient
 * calls through Result, and ListHeadCount keeps its counts in the injected memory cache, one entry
 * per URL, company and filter.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using System;
using System.Net.Http;
using PagingControlProject;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using UnitOfWorkDemo.Core.Models.Transaction;
using UnitOfWorkDemo.Core.Models.Common;
using Common;
using BusinessLayer.Interface;
using EntityLayer;
using EntityLayer.ListEntity;
using TableEntity = EntityLayer.TableEntity;

namespace BusinessLayer.API
{
    /// <summary>
    /// Implements the transaction-summary interface over HTTP; apart from ErrorMessage, the HTTP
    /// client and the injected cache, an instance keeps no transaction data between calls.
    /// </summary>
    public class ManageTransactionsSummaryAPI : BusinessLayer.Interface.IManageTransactionsSummary
    {
        /// <summary>
        /// Created once in the constructor and reused for every request, so all calls made through
        /// one instance share its default headers and timeout.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Supplies Map, which converts entities into the API's post and update models, and
        /// GetSelectedCompanyId, which most read methods turn into the companyId part of the URL.
        /// </summary>
        private readonly ICommonFuncDI _commonFunc;
        /// <summary>
        /// Holds the endpoint paths that are appended to BaseUrlAPI, some containing {placeholder}
        /// segments such as {companyId}, {transactionType} or {receiptNumber}.
        /// </summary>
        private readonly Services.ConfigReadTransaction _config;
        /// <summary>
        /// Provides BaseUrlAPI, the prefix of every request URL built in this class.
        /// </summary>
        private IFileConfig _fileConfig;
        /// <summary>
        /// Consulted only in ListProductsWithRemainingQuantityForBatchNumber, to choose between a
        /// product-level and a batch-level listing.
        /// </summary>
        private IManageProducts _manageProducts;
        /// <summary>
        /// Injected store for ListHeadCount results, keyed by URL, selected company and serialized
        /// filter.
        /// </summary>
        private IMemoryCache _memoryCache;
        /// <summary>
        /// Receives the response body text when an add or modify request fails; a later successful
        /// call does not clear it, so read it right after a false result.
        /// </summary>
        public string ErrorMessage { get; set; }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); // To get the log when error happen's.
        /// <summary>
        /// Keeps the injected configuration, product manager and cache, and creates its own
        /// HttpClient, mapper and endpoint configuration instead of receiving them.
        /// </summary>
        public ManageTransactionsSummaryAPI(IServiceProvider serviceProvider,  IFileConfig fileConfig, IManageProducts manageProducts, IMemoryCache memoryCache)
        {
            _fileConfig = fileConfig;
            _httpClient = new HttpClient();
            _commonFunc = new CommonFuncDI();
            _config = new Services.ConfigReadTransaction();
            _manageProducts = manageProducts;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Add or modify transaction head and body. You can create / modify transaction based on the head's Id, when head's 
        /// Id is empty it will create a new transaction, else modify the transaction.
        /// </summary>
        /// <param name="head">Transaction head in TransactionHeadEntity type</param>
        /// <param name="body">Transaction body in List<TransactionBodyListEntity> type</param>
        /// <returns>True if operation is successfull, else false.</returns>
        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, out string transactionHeadId, bool autoSync = false)
        {
            // Blocks on the async add-or-modify without images, then copies head.Id out: after a
            // successful create it is the id the server returned, otherwise the id the head
            // already had, which is still null or empty when a create failed. Exceptions from the
            // call arrive wrapped in an AggregateException because of Result.
            transactionHeadId = null;
            bool result = AddOrModifyTransactionAsync(head, body).Result;
            transactionHeadId = head.Id;
            return result;
        }

        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // Synchronous entry point that also sends images; it blocks the calling thread until
            // the request completes and returns the same success flag.
            return AddOrModifyTransactionAsync(head, body, imageModels).Result;
        }

        /// <summary>
        /// Adds a transaction asynchronously using the provided head, body, and image models.
        /// </summary>
        /// <param name="head">The head of the transaction.</param>
        /// <param name="body">The body of the transaction.</param>
        /// <param name="imageModels">The list of image models associated with the transaction.</param>
        /// <returns>A task representing the asynchronous operation that returns a boolean value indicating whether the transaction was successfully added.</returns>
        public async Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // Overwrites whatever company the caller set with the globally selected one, so the
            // head is always posted under the current company.
            head.CompanyId = Common.CommonInfo.SelectedCompanyId;
            log.Info("New Transaction");
            // Always the create endpoint; unlike AddOrModifyTransactionAsync, this method never
            // looks at head.Id.
            string url = _fileConfig.BaseUrlAPI + _config.AddTransactionWithImages;

            List<TransactionProductCodePost> transactionProductCodePosts = new List<TransactionProductCodePost>();
            // Only the first line's ProductCode is checked. An empty body skips this block because
            // FirstOrDefault returns null, and a later line whose list is null would throw in the
            // inner loop.
            if (body.FirstOrDefault()?.ProductCode != null)
            {
                
                // Collects each line's code list in body order, to be flattened into one list
                // below.
                IEnumerable<List<TableEntity.TransactionProductCodeEntity>> productCodeLists = body.Select(x => x.ProductCode);

                
                foreach (var productCodeList in productCodeLists)
                {
                    foreach(var productCode in productCodeList)
                    {
                        
                        // Unlike the modify path, no TransactionBodyId is set on the mapped code.
                        TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                        
                        transactionProductCodePosts.Add(transactionProductCodePost);
                    }
                }
            }

            // Every body post receives the same flattened list, so with two lines holding codes A
            // and B respectively, both lines are sent with [A, B].
            TransactionRequestImageModel transactionRequestImageModel = new TransactionRequestImageModel
            {
                HeadPost = _commonFunc.Map<TransactionHeadPost>(head),
                BodyPosts = body.Select(b => new TransactionBodyListPost
                {
                    Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                    ProductCode=transactionProductCodePosts
                }).ToList(),
                Images = imageModels
            };


            // Awaited, so this method does not block; PostAsJsonAsync serializes with the
            // System.Text.Json web defaults (camel-case names), and network failures surface as
            // exceptions rather than a false result.
            HttpResponseMessage result = await _httpClient.PostAsJsonAsync(url, transactionRequestImageModel);
            
            if (result.IsSuccessStatusCode)
            {
                // On success the body text is taken as the new transaction id and written into the
                // head and into each line's TransactionId, which makes AddOrModifyTransactionAsync
                // treat this head as existing on a later call.
                string strCode = await result.Content.ReadAsStringAsync();

                head.Id = strCode;

                foreach (var x in body)
                {
                    x.Body.TransactionId = strCode;
                }
            }
            else
            {
                // The failure text is kept in ErrorMessage and false is returned, leaving head and
                // lines unchanged.
                string strMessage = await result.Content.ReadAsStringAsync();
                ErrorMessage = strMessage;
            }
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends an update of an existing transaction with its lines, product codes and images;
        /// head.Id is not checked here, and on success nothing is written back into the entities.
        /// </summary>
        public async Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            head.CompanyId = Common.CommonInfo.SelectedCompanyId;
            string url = _fileConfig.BaseUrlAPI + _config.ModifyTransactionWithImages;

            // Keyed by the line object itself (reference equality unless the entity overrides
            // Equals), so each line later finds exactly its own codes.
            var transactionProductCodePosts = new Dictionary<TransactionBodyListEntity, List<TransactionProductCodePost>>();
            // Without ?. an empty body throws NullReferenceException here; when the first line's
            // ProductCode is null, no codes are mapped for any line.
            if (body.FirstOrDefault().ProductCode != null)
            {

                foreach (var bodyLine in body)
                {
                    // Created for every line, even one with no codes, so such a line sends an
                    // empty list.
                    transactionProductCodePosts[bodyLine] = new List<TransactionProductCodePost>();
                    foreach (var productCode in bodyLine.ProductCode)
                    {
                        TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                        // Each code is tied to the Id of the body line it came from.
                        transactionProductCodePost.TransactionBodyId = bodyLine.Body.Id;
                        transactionProductCodePosts[bodyLine].Add(transactionProductCodePost);
                    }
                }
            }

            // Lines missing from the dictionary, which happens when the first line had no codes,
            // fall back to an empty list, so ProductCode is never null in the request.
            var transactionRequestImageModel = new TransactionRequestImageModel
            {
                HeadPost = _commonFunc.Map<TransactionHeadPost>(head),
                BodyPosts = body.Select(b => new TransactionBodyListPost
                {
                    Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                    ProductCode = transactionProductCodePosts.GetValueOrDefault(b) ?? new List<TransactionProductCodePost>()
                }).ToList(),
                Images = imageModels
            };

            // Posted, not put, to the modify endpoint; success returns true without reading the
            // response body.
            var response = await _httpClient.PostAsJsonAsync(url, transactionRequestImageModel);
            if (response.IsSuccessStatusCode)
            {
                return response.IsSuccessStatusCode;
            }
            // A failed status stores the body text and yields false.
            ErrorMessage = await response.Content.ReadAsStringAsync();
            return false;
        }

        /// <summary>
        /// Chooses create or modify by whether head.Id is null or empty; the two branches repeat
        /// the work of AddTransactionAsync and ModifyTransactionAsync inline.
        /// </summary>
        public async Task<bool> AddOrModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // Set before the branch, so both create and modify are posted under the currently
            // selected company.
            head.CompanyId = Common.CommonInfo.SelectedCompanyId;

            // Example: a head with Id "" goes to the create endpoint and receives the server's id;
            // one with Id "42" goes to the modify endpoint and keeps that id.
            if (string.IsNullOrEmpty(head.Id))
            {
                log.Info("New Transaction");
                string url = _fileConfig.BaseUrlAPI + _config.AddTransactionWithImages;
                List<TransactionProductCodePost> transactionProductCodePosts = new List<TransactionProductCodePost>();
                if (body.FirstOrDefault()?.ProductCode != null)
                {

                    IEnumerable<List<TableEntity.TransactionProductCodeEntity>> productCodeLists = body.Select(x => x.ProductCode);


                    foreach (var productCodeList in productCodeLists)
                    {
                        foreach (var productCode in productCodeList)
                        {

                            TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);

                            transactionProductCodePosts.Add(transactionProductCodePost);
                        }
                    }
                }

                // Here each line's product codes are mapped from that line's own list, so lines
                // keep separate codes, and a line whose ProductCode is null sends an empty list.
                TransactionRequestImageModel transactionRequestImageModel = new TransactionRequestImageModel
                {
                    HeadPost = _commonFunc.Map<TransactionHeadPost>(head),
                    BodyPosts = body.Select(b => new TransactionBodyListPost
                    {
                        Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = b.ProductCode?.Select(p => _commonFunc.Map<TransactionProductCodePost>(p)).ToList() ?? new List<TransactionProductCodePost>()
                    }).ToList(),
                    Images = imageModels
                };


                // On success the returned text becomes the head id and each line's TransactionId,
                // so a second call with the same head takes the modify branch.
                HttpResponseMessage result = await _httpClient.PostAsJsonAsync(url, transactionRequestImageModel);
                if (result.IsSuccessStatusCode)
                {
                    string strCode = await result.Content.ReadAsStringAsync();

                    head.Id = strCode;

                    foreach (var x in body)
                    {
                        x.Body.TransactionId = strCode;
                    }
                }
                else
                {
                    // The failure text goes to ErrorMessage, and the status alone decides the
                    // returned value.
                    string strMessage = await result.Content.ReadAsStringAsync();
                    ErrorMessage = strMessage;
                }
                return result.IsSuccessStatusCode;
            }
            else
            {
                // Modify branch: codes are grouped per line and stamped with that line's Body.Id,
                // in the same way as ModifyTransactionAsync.
                string url = _fileConfig.BaseUrlAPI + _config.ModifyTransactionWithImages;

                var transactionProductCodePosts = new Dictionary<TransactionBodyListEntity, List<TransactionProductCodePost>>();
                // As in ModifyTransactionAsync, an empty body throws here, and a null first-line
                // ProductCode leaves every line with an empty code list.
                if (body.FirstOrDefault().ProductCode != null)
                {

                    foreach (var bodyLine in body)
                    {
                        transactionProductCodePosts[bodyLine] = new List<TransactionProductCodePost>();
                        foreach (var productCode in bodyLine.ProductCode)
                        {
                            TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                            // Each code is tied to the Id of the body line it came from.
                            transactionProductCodePost.TransactionBodyId = bodyLine.Body.Id;
                            transactionProductCodePosts[bodyLine].Add(transactionProductCodePost);
                        }
                    }
                }

                var transactionRequestImageModel = new TransactionRequestImageModel
                {
                    HeadPost = _commonFunc.Map<TransactionHeadPost>(head),
                    BodyPosts = body.Select(b => new TransactionBodyListPost
                    {
                        Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = transactionProductCodePosts.GetValueOrDefault(b) ?? new List<TransactionProductCodePost>()
                    }).ToList(),
                    Images = imageModels
                };

                // Success returns true at once; a failed status sets ErrorMessage and falls
                // through to the final return false.
                var response = await _httpClient.PostAsJsonAsync(url, transactionRequestImageModel);
                if (response.IsSuccessStatusCode)
                {
                    return response.IsSuccessStatusCode;
                }
                ErrorMessage = await response.Content.ReadAsStringAsync();
            }
            // Reached only by a failed modify, since the create branch always returns from inside
            // the if.
            return false;
        }

        /// <summary>
        /// Stamps audit fields on one line before a payment save; autoSync true marks the line as
        /// not updated (IsUpdated false), and the default marks it as updated.
        /// </summary>
        private void UpdateCommonPropertiesForBody(TransactionBodyListEntity x, string companyId, bool autoSync = false)
        {
            x.Body.CompanyId = companyId;
            x.Body.IsUpdated = !autoSync;
            x.Body.LastUpdatedTime = DateTime.Now;
            // Falls back to the machine name when no user is logged in.
            x.Body.LastUpdatedBy = Common.CommonInfo.LoggedInUserId == null ? Common.CommonInfo.MachineName : Common.CommonInfo.LoggedInUserId;
            // A line whose Id is "0" or empty is treated as new and gets creation stamps plus
            // fresh identifiers; any other Id keeps its existing creation data.
            if (x.Body.Id == "0" || string.IsNullOrEmpty(x.Body.Id))
            {
                x.Body.CreatedBy = System.Environment.MachineName;
                x.Body.CreatedTime = DateTime.Now;
                // Guid and Id come from two separate NewGuid calls, so they hold different values.
                x.Body.Guid = Guid.NewGuid();
                x.Body.Id = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// This function will do add or modify of transaction for payment, if both paymentHead and paymentBody
        /// are not getting some data it will through exception.
        /// </summary>
        /// <param name="paymentHead">Transaction head in TransactionHeadEntity type</param>
        /// <param name="paymentBody">Transaction body in List<TransactionBodyListEntity> type</param>
        /// <param name="invoiceHead">Transaction head in TransactionHeadEntity type, same as paymentHead but no need to define any
        /// property for TransactionHeadEntity type. </param>
        /// <returns>True if operation are successfull, else false.</returns>
        public bool AddOrModifyTransaction(TransactionHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead)
        {
            // Both heads and every payment line take the selected company before mapping; the
            // invoice head is sent only on the create path.
            paymentHead.CompanyId = Common.CommonInfo.SelectedCompanyId;
            invoiceHead.CompanyId = Common.CommonInfo.SelectedCompanyId;
            paymentBody.ForEach(x =>
            {
                x.Body.CompanyId = Common.CommonInfo.SelectedCompanyId;
            });
            // Called with autoSync left false, so every line gets IsUpdated true, and lines with
            // Id "0" or empty receive new ids before they are mapped.
            paymentBody.ForEach(x => UpdateCommonPropertiesForBody(x, Common.CommonInfo.SelectedCompanyId));
            // An empty payment head id posts a new payment; any other id updates the payment with
            // PUT to the modify endpoint.
            if (string.IsNullOrEmpty(paymentHead.Id))
            {
                var url = _fileConfig.BaseUrlAPI + _config.AddTransactionForPayment;
                // AutoSync in the request is always true here, independent of the IsUpdated flag
                // set on the lines.
                var transactionRequest = new TransactionRequest
                {
                    Head = _commonFunc.Map<TransactionHeadPost>(paymentHead),
                    Body = paymentBody.Select(b => new TransactionBodyListPost
                    {
                        Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = _commonFunc.Map<List<TransactionProductCodePost>>(b.ProductCode)
                    }).ToList(),
                    InvoiceHead = _commonFunc.Map<TransactionHeadPost>(invoiceHead),
                    AutoSync = true
                };


                // Blocks on the POST, and only the status decides the result; any id the server
                // returns is not read, so paymentHead.Id stays empty after a create.
                var response = _httpClient.PostAsJsonAsync(url, transactionRequest);
                return response.Result.IsSuccessStatusCode;
            }
            else
            {
                var url = _fileConfig.BaseUrlAPI + _config.ModifyTransactionForPayment;

                // The update model has no invoice head field, so on this path invoiceHead only had
                // its company id set.
                var transactionRequestUpdate = new TransactionRequestUpdate
                {
                    Head = _commonFunc.Map<TransactionHeadUpdate>(paymentHead),
                    Body = paymentBody.Select(b => new TransactionBodyListPost
                    {
                        Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = _commonFunc.Map<List<TransactionProductCodePost>>(b.ProductCode)
                    }).ToList(),
                    AutoSync = true
                };

                // PUT instead of POST; like the create path, only the status code is returned.
                var response = _httpClient.PutAsJsonAsync(url, transactionRequestUpdate);
                return response.Result.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// This function will only add the entry in the transaction head.
        /// </summary>
        /// <param name="head">Transaction head in TransactionHeadEntity type</param>
        /// <returns>True if the operation is successfull, else false.</returns>
        public bool AddOrModifyTransaction(TransactionSummaryHeadEntity head)
        {
            // Guid.Empty means the head is new, so it is posted to the head-only create endpoint;
            // any other id is mapped to the update model and sent with PUT. No body lines are
            // involved either way.
            if (head.Id == Guid.Empty)
            {
                var url = _fileConfig.BaseUrlAPI + _config.AddTransactionHead;
                // Convert to the model that the API expects
                var transactionHeadPost = _commonFunc.Map<TransactionHeadPost>(head);
                var response = _httpClient.PostAsJsonAsync(url, transactionHeadPost);
                // Blocks on Result; a failed status returns false and a success falls through to
                // true, and the new id is not read back.
                if (response.Result.IsSuccessStatusCode == false)
                {
                    return false;
                }
            }
            else
            {
                var url = _fileConfig.BaseUrlAPI + _config.ModifyTransactionHead;
                // Convert to the model that the API expects
                var transactionHeadPost = _commonFunc.Map<TransactionHeadUpdate>(head);
                var response = _httpClient.PutAsJsonAsync(url, transactionHeadPost);
                if (response.Result.IsSuccessStatusCode == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This function returns the entire transaction head entity that contains receipt number as the parameter passed.
        /// </summary>
        /// <param name="receiptNumber">Receipt number of transaction head to be retrieved</param>
        /// <returns>Returns the transaction head enitty</returns>
        public TransactionHeadEntity GetHead(string receiptNumber, CommonLib.TransactionType transactionType)
        {
            // The company id comes from the helper and is escaped, like the receipt number, before
            // being substituted into the endpoint template.
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // The transaction type placeholder takes the enum's integer value, so a member with
            // value 3 yields "3"; a null receipt number becomes an empty segment.
            var url = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum.Replace("{transactionType}", ((int)transactionType).ToString())
                .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = _httpClient.GetAsync(url);
            // Three outcomes: null for a failed status, a new empty head when the server returns
            // no rows, and otherwise the first row's head, so null alone tells a failed call apart
            // from a missing receipt.
            if (response.Result.IsSuccessStatusCode)
            {
                var item = response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>();
                return item.Result.FirstOrDefault()?.Head ?? new TransactionHeadEntity();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup and three outcomes as GetHead, but the JSON read is awaited while the GET
        /// itself is still waited on through Result; the catch rethrows whatever the calls raise.
        /// </summary>
        public async Task<TransactionHeadEntity> GetHeadAsync(string receiptNumber, CommonLib.TransactionType transactionType)
        {
            try
            {
                var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
                var url = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum.Replace("{transactionType}", ((int)transactionType).ToString())
                    .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                    .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

                var response = _httpClient.GetAsync(url);
                if (response.Result.IsSuccessStatusCode)
                {
                    var item = response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>();

                    return (await item).FirstOrDefault()?.Head ?? new TransactionHeadEntity();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// This function returns the body list that contains the transaction id as the parameter passed.
        /// </summary>
        /// <param name="transactionId">Transaction id for which you want to retrieve body list</param>
        /// <returns>List of the body based on the transaction id.</returns>
        public List<TransactionSummaryBodyListEntity> ListBody(Guid transactionId)
        {
            // The Guid is formatted in its standard hyphenated form before escaping.
            // GetFromJsonAsync throws on a non-success status, wrapped in AggregateException by
            // Result, and a JSON null body gives an empty list.
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            var url = _fileConfig.BaseUrlAPI + _config.ListBody
                .Replace("{transactionId}", Uri.EscapeDataString(transactionId.ToString() ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            return _httpClient.GetFromJsonAsync<List<TransactionSummaryBodyListEntity>>(url).Result ?? new List<TransactionSummaryBodyListEntity>();
        }

        /// <summary>
        /// Looks up body lines by a body id string rather than a transaction Guid; a null id is
        /// sent as an empty segment.
        /// </summary>
        public List<TransactionBodyListEntity> ListBodyById(string Id)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            var url = _fileConfig.BaseUrlAPI + _config.ListBodyById
                .Replace("{bodyId}", Uri.EscapeDataString(Id ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            return _httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(url).Result ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// This function returns the transaction head based on the receipt number.
        /// </summary>
        /// <param name="receiptNumber">Receipt number to fetch transaction based on that receipt number.</param>
        /// <returns>List of transaction based on receipt number.</returns>
        public List<TransactionHeadListEntity> ListHead(string receiptNumber, CommonLib.TransactionType transactionType)
        {
            // Same endpoint and parameters as GetHead, but returns every matching row instead of
            // only the first head.
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum.Replace("{transactionType}", ((int)transactionType).ToString())
                .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// No company placeholder is filled here, and the type goes in as its integer value.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(CommonLib.TransactionType transactionType)
        {
            var url = _fileConfig.BaseUrlAPI + _config.ListAllHeadByTransactionType;

            url = url.Replace("{transactionType}", ((int)transactionType).ToString());
            // Strips trailing '&' or '?' characters, e.g. "...?transactionType=2&" becomes
            // "...?transactionType=2", so a template ending in a separator still forms a clean
            // URL.
            url = url.TrimEnd('&', '?');
            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// This function will return the transaction head for parties based on the parameter passed.
        /// </summary>
        /// <param name="partnerId">Partner Id to retrieve particular partnet, if you've empty string as a parameter it will retrieve every
        /// customers or dealers.</param>
        /// <param name="isCustomer">Pass boolean value to retrieve the customers</param>
        /// <param name="isDealer">Pass boolean value to retrieve the dealers</param>
        /// <param name="sortData">Soritng data in sortData format</param>
        /// <returns>List of transaction based on the parameter passed in this function.</returns>
        public List<TransactionHeadListEntity> ListHead(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall=false)
        {
            // Sort and filter data travel in the POST body after conversion to the API shape,
            // while the partner and flags go in the query string.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI(sortData);

            // Uri.EscapeDataString throws ArgumentNullException when partnerId is null, so an
            // empty string has to be passed to mean all partners; booleans format as True or False
            // and the enum by member name.
            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadLedger}?partnerId={Uri.EscapeDataString(partnerId)}&isCustomer={isCustomer}&isDealer={isDealer}&accountType={accountType}&isLastPriceCall={isLastPriceCall}";

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            // A failed status yields an empty list, which looks the same as a lookup with no
            // results.
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<TransactionHeadListEntity>();
            }

            return response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// sortData is converted through 'as', so an object that is not a SortData is passed on as
        /// null instead of throwing, unlike the range overloads that cast.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(string partnerId, CommonLib.TransactionType transactionType, object sortData, bool getGSTInvoice)
        {
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI(sortData as SortData);

            // Here transactionType appears in the query string by its enum name, not by the
            // integer used in the templated endpoints.
            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadByPartnerId}?partnerId={Uri.EscapeDataString(partnerId)}&transactionType={transactionType}&getGSTInvoice={getGSTInvoice}";

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<TransactionHeadListEntity>();
            }

            return response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists the transaction heads based on the specified starting index, number of records, sort data, and transaction type.
        /// </summary>
        /// <param name="startingIndex">The starting index of the records to retrieve.</param>
        /// <param name="numberOfRecords">The number of records to retrieve.</param>
        /// <param name="sortData">The sorting criteria for the records.</param>
        /// <param name="transactionType">The type of transaction.</param>
        /// <returns>A list of transaction heads.</returns>
        public List<TransactionHeadListEntity> ListHead(int startingIndex, int numberOfRecords, object sortData, CommonLib.TransactionType transactionType)
        {
            // The hard cast throws InvalidCastException for any object that is not a SortData;
            // null passes through.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            // When the converted sort data carries company id "1", no request is made and an empty
            // list is returned.
            if(sortDataAPI.CompanyId == "1")
            {
                return new List<TransactionHeadListEntity>();
            }
            // Paging values are passed to the server unchecked, so zero or negative counts reach
            // it as given.
            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadTransactionTypeByRange}?startingIndex={startingIndex}&numberOfRecords={numberOfRecords}&transactionType={transactionType}";

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<TransactionHeadListEntity>();
            }

            return response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Asynchronously retrieves a list of transaction heads based on the specified parameters.
        /// </summary>
        /// <param name="startingIndex">The starting index of the records to retrieve.</param>
        /// <param name="numberOfRecords">The number of records to retrieve.</param>
        /// <param name="sortData">The sorting criteria for the records.</param>
        /// <param name="transactionType">The type of transaction.</param>
        /// <returns>A task representing the asynchronous operation, containing the list of transaction heads.</returns>

        public async Task<List<TransactionSummaryHeadListEntity>> ListHead<T>(int startingIndex, int numberOfRecords, object sortData, TransactionSummaryType transactionType)
        {
            // Awaited end to end, unlike the synchronous range overload, and returns
            // summary-entity rows.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            // The company from the sort data is replaced with the selected company before the
            // check below, so the "1" test here applies to the selected company id.
            sortDataAPI.CompanyId = Common.CommonInfo.SelectedCompanyId;
            if(sortDataAPI.CompanyId == "1")
            {
                return new List<TransactionSummaryHeadListEntity>();
            }
            // TransactionSummaryType is written into the query string by its enum name.
            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadAsync}?startingIndex={startingIndex}&numberOfRecords={numberOfRecords}&transactionType={transactionType}";

            var response = await _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.IsSuccessStatusCode)
            {
                return new List<TransactionSummaryHeadListEntity>();
            }

            // A JSON null body gives an empty list rather than null.
            return await response.Content.ReadFromJsonAsync<List<TransactionSummaryHeadListEntity>>() ?? new List<TransactionSummaryHeadListEntity>();
        }

        /// <summary>
        /// The cache key combines the URL, the selected company and the serialized sortData, so
        /// each filter and company has its own cached count until the entry expires in
        /// CacheStorage. A failed call returns 0 and is not cached.
        /// </summary>
        public int ListHeadCount(object sortData, CommonLib.TransactionType transactionType)
        {
            // sortData must be a SortData, or null, for the cast to succeed.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadCount}?transactionType={transactionType}";
            // Example: for URL U, selected company "7" and serialized filter F the key is "U|7|F";
            // changing any serialized filter field changes F and so misses the cache.
            var cacheKey = url + "|" + Common.CommonInfo.SelectedCompanyId + "|" + System.Text.Json.JsonSerializer.Serialize(sortDataAPI);

            int result;
            // A hit returns the stored count without any request.
            if (_memoryCache.TryGetValue(cacheKey, out result))
            {
                return result;
            }

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                // Callers see 0 both for a failed call and for a real count of zero.
                return 0;
            }
            // The body must be a bare JSON number; anything else throws, surfacing through Result.
            int items = response.Result.Content.ReadFromJsonAsync<int>().Result;
            CacheStorage.AddInCache(_memoryCache, cacheKey, items);
            return items;
        }

        /// <summary>
        /// This function returns the next default receipt number based on the companyId, transaction type and whether or not it is a GST invoice.
        /// </summary>
        /// <param name="transactionType">Pass the transaction type to get the next receipt number based on the transaction type</param>
        /// <returns>Returns the next default receipt number.</returns>
        public string NextReceiptNumber(CommonLib.TransactionType transactionType)
        {
            // The {isGSTInvoice} placeholder is always filled with true below, whatever the
            // transaction type.
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.NextReceiptNumber.Replace("{transactionType}", ((int)transactionType).ToString())
                .Replace("{isGSTInvoice}", "true")
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = _httpClient.GetAsync(url);

            // Only 200 OK counts; any other status, including other 2xx codes, yields "0", which
            // callers have to treat as no receipt number.
            if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The body text is returned as is, with no trimming or JSON decoding, so a
                // JSON-quoted reply would keep its quotes.
                return response.Result.Content.ReadAsStringAsync().Result ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Async variant for summary types; it awaits the GET and follows the same rule of
        /// returning the text on 200 OK and "0" otherwise.
        /// </summary>
        public async Task<string> NextReceiptNumberAsync(TransactionSummaryType transactionType)
        {              
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // The summary type goes by its name (as in ListHead<T>), so the server tells it from a TransactionType.
            var url = _fileConfig.BaseUrlAPI + _config.NextReceiptNumber.Replace("{transactionType}", transactionType.ToString())
                .Replace("{isGSTInvoice}", "true")
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = await _httpClient.GetAsync(url);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string next_receipt_number = await response.Content.ReadAsStringAsync();
                return next_receipt_number ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// This function will soft delete transaction but will keep the body list open to possibly do stock recodes.
        /// </summary>
        /// <param name="head">Transaction head</param>
        /// <returns>True if successfull</returns>
        public bool RemoveTransaction(TransactionHeadEntity head, Dictionary<string, decimal> averagePrices = null)
        {
            // Placeholders are replaced after the base URL and path are joined; the company and id
            // are escaped, and a null head.Id leaves an empty id segment.
            var url = (_fileConfig.BaseUrlAPI + _config.DeleteTransactionSoft)
                .Replace("{companyId}", Uri.EscapeDataString(Common.CommonInfo.SelectedCompanyId ?? string.Empty))
                .Replace("{transactionId}", Uri.EscapeDataString(head.Id ?? string.Empty));

            // A DELETE request with no content; new Uri throws UriFormatException when the joined
            // URL is not absolute.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(url),
            };
            var response = _httpClient.SendAsync(request);
            if (!response.Result.IsSuccessStatusCode)
            {
                return false;
            }
            // A success status alone is not enough: the result is the JSON boolean in the body, so
            // a 200 reply carrying false returns false.
            return response.Result.Content.ReadFromJsonAsync<bool>().Result;
        }

        /// <summary>
        /// Posts the converted sort data with the account type as a query value; a failed call and
        /// an empty result both give an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> TotalTransaction(SortData sortData, AccountType accountType)
        {
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI(sortData);

            var url = $"{_fileConfig.BaseUrlAPI}{_config.TotalTransaction}?accountType={accountType}";

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<TransactionHeadListEntity>();
            }

            return response.Result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// This function will return the products and batch number as an object taking in productid and productname and the quantity.
        /// </summary>
        /// <param name="productId">ProductId</param>
        /// <param name="productName">ProductName</param>
        /// <param name="sortData">SortData</param>
        /// <returns>List of products or batch numbers as object with remaining quantity </returns>
        public List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantityForBatchNumber(string productId, string productName,
            string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // Conversion happens before the branch, but only the product-level path uses this
            // value; the batch path converts again from the original object.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            string url = null;

            // The product manager is asked whether a product with this id and name exists; an
            // empty result switches to the batch-number listing.
            var isProductIdAlreadyExist = _manageProducts.IsProductAlreadyExistByNameOnly(productId, productName, null, null);
            if (isProductIdAlreadyExist.Count == 0)
            {
                // Delegates with the same arguments, so paging and sorting are applied at batch
                // level.
                return ListBatchNumbersWithRemainingQuantity(productId, productName, searchText, startIndex, numberOfRecords, sortData);
            }
            else
            {
                // The product-level URL fills only start index, record count and product name; the
                // product id is not part of it.
                url = _fileConfig.BaseUrlAPI + _config.ListProductsWithRemainingQuantityForBatchNumber
                    .Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                    .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()))
                    .Replace("{productName}", Uri.EscapeDataString(productName ?? string.Empty));
            }
            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<ProductBatchNumberListEntity>();
            }
            return response.Result.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result ?? new List<ProductBatchNumberListEntity>();
        }

        /// <summary>
        /// Retrieves a list of batch numbers with remaining quantity for a specified product.
        /// </summary>
        /// <param name="productId">The ID of the product.</param>
        /// <param name="productName">The name of the product.</param>
        /// <param name="searchText">The search text for filtering batch numbers.</param>
        /// <param name="startIndex">The starting index for pagination.</param>
        /// <param name="numberOfRecords">The number of records to retrieve.</param>
        /// <param name="sortData">The sorting criteria for the batch numbers.</param>
        /// <returns>A list of batch numbers with remaining quantity.</returns>
        public List<ProductBatchNumberListEntity> ListBatchNumbersWithRemainingQuantity(string productId, string productName,
            string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // Each of the four values is escaped, and a null product id or name becomes an empty
            // segment.
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);

            var url = _fileConfig.BaseUrlAPI + _config.ListBatchNumbersWithRemainingQuantity
                .Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()))
                .Replace("{productName}", Uri.EscapeDataString(productName ?? string.Empty))
                .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty));

            var response = _httpClient.PostAsJsonAsync(url, sortDataAPI);
            if (!response.Result.IsSuccessStatusCode)
            {
                return new List<ProductBatchNumberListEntity>();
            }
            // A failed status gives an empty list, as at product level.
            return response.Result.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result ?? new List<ProductBatchNumberListEntity>();
        }

        /// <summary>
        /// Fetches one head by id; GetFromJsonAsync throws on a failed status, and a JSON null body
        /// gives a new empty head, never null.
        /// </summary>
        public TransactionHeadEntity GetHeadByIdAndUpdated(string Id)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.GetHeadByIdAndUpdated
                .Replace("{id}", Uri.EscapeDataString(Id ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<TransactionHeadEntity>(url).Result ?? new TransactionHeadEntity();
        }

        /// <summary>
        /// Same pattern as GetHeadByIdAndUpdated against its own by-id endpoint.
        /// </summary>
        public TransactionHeadEntity GetHeadWithId(string Id)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.GetHeadWithId
                .Replace("{id}", Uri.EscapeDataString(Id ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<TransactionHeadEntity>(url).Result ?? new TransactionHeadEntity();
        }

        /// <summary>
        /// The selected company id is tested against "1" before any request and yields an empty
        /// list in that case, the same guard as in the range ListHead overloads.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByDate()
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            if(companyId == "1")
            {
                return new List<TransactionHeadListEntity>();
            }
            var url = _fileConfig.BaseUrlAPI + _config.ListHeadByDate
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Asks for several heads at once by their Guids, passed as repeated query keys.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByGuids(List<Guid> guids)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var baseUrl = _fileConfig.BaseUrlAPI + _config.ListHeadByGuids;
            // Null or empty input returns at once, so a request without guids is never sent.
            if (guids == null || guids.Count == 0)
            {
                return new List<TransactionHeadListEntity>();
            }

            // Serialize the list of GUIDs into a query string format
            var guidListQueryString = string.Join("&", guids.Select(g => $@"guids={Uri.EscapeDataString(g.ToString())}"));
            // Example: two guids g1 and g2 with company "7" give "?guids=g1&guids=g2&companyId=7"
            // after the endpoint path, so the URL grows with every guid.
            var url = $"{baseUrl}?{guidListQueryString}&companyId={Uri.EscapeDataString(companyId ?? string.Empty)}";

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// The company id is appended with '?', so it becomes the first query parameter of the
        /// configured path.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadUpdated()
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadUpdated + "?companyId=" + Uri.EscapeDataString(companyId ?? string.Empty);

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Same pattern as ListHeadUpdated against the list-all endpoint.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadAll()
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadAll + "?companyId=" + Uri.EscapeDataString(companyId ?? string.Empty);

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Receipt number and company go in the query string, each escaped, with null sent as an
        /// empty value.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadPaymentByReference(string receiptNumber)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadPaymentByReference}?receiptNumber={Uri.EscapeDataString(receiptNumber ?? string.Empty)}&companyId={Uri.EscapeDataString(companyId ?? string.Empty)}";

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Looks up heads by a reference receipt number filled into the endpoint template along
        /// with the company.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByReferenceReceipt(string referenceReceiptNumber)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadByReferenceReceipt
                .Replace("{referenceReceiptNumber}", Uri.EscapeDataString(referenceReceiptNumber ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Returns null on a failed status and a new empty entity when the body is JSON null, so
        /// only null means the call failed.
        /// </summary>
        public TransactionHeadListEntity GetSingleHeadById(string id)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.GetSingleHeadById
                .Replace("{id}", Uri.EscapeDataString(id ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = _httpClient.GetAsync(url);
            if (response.Result.IsSuccessStatusCode)
            {
                var item = response.Result.Content.ReadFromJsonAsync<TransactionHeadListEntity>();

                return item.Result ?? new TransactionHeadListEntity();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null receipt number returns null before any request is made, so the escape fallback
        /// below never sees null.
        /// </summary>
        public TransactionHeadListEntity ListHeadPaymentByUPI(string receiptNumber)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            if (receiptNumber == null)
            {
                return null;
            }

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadPaymentByUPI
                .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            // GetAwaiter().GetResult() blocks like Result but rethrows the original exception
            // instead of an AggregateException.
            var response = _httpClient.GetAsync(url).GetAwaiter().GetResult();
            
            // Handle 204 No Content
            if (response == null || response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
            
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            
            // Read response as JSON string first to check for "null"
            var jsonString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            
            // Handle "null" JSON response
            if (string.IsNullOrWhiteSpace(jsonString) || jsonString == "null")
            {
                return null;
            }
            
            // Deserialize the JSON string
            return System.Text.Json.JsonSerializer.Deserialize<TransactionHeadListEntity>(jsonString, 
                new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new TransactionHeadListEntity();
        }

        /// <summary>
        /// Fills only the company placeholder of its endpoint; a failed status throws through
        /// GetFromJsonAsync.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadWithEWayBill()
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadWithEWayBill.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Only the company id is substituted into this endpoint's template.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadDebitOrCredit(int month)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadDebitOrCredit
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Company-scoped list from its configured endpoint; a JSON null body becomes an empty
        /// list.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadWithoutGuid()
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = _fileConfig.BaseUrlAPI + _config.ListHeadWithoutGuid.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(url).Result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// A null transactionId is sent as an empty segment, so the server receives the company
        /// with no transaction id.
        /// </summary>
        public List<TransactionBodyListEntity> ListTransactionBodies(string transactionId = null)
        {
            var companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var url = (_fileConfig.BaseUrlAPI + _config.ListTransactionBodies)
                .Replace("{transactionId}", Uri.EscapeDataString(transactionId ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(url).Result ?? new List<TransactionBodyListEntity>();
        }


        public TransactionBodyEntity FirstBody(string headId)
        {
            return null;
        }

        /// <summary>
        /// Summary-entity variant. An empty Guid id posts a new document and writes back the
        /// returned id; any other id posts a modification. No product codes or images are sent.
        /// </summary>
        public async Task<bool> AddOrModifyTransactionAsync(TransactionSummaryHeadEntity head, List<TransactionSummaryBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // The company is set on the head before mapping, so the request model built once below
            // serves both branches.
            head.CompanyId = Common.CommonInfo.SelectedCompanyId;

            TransactionSummaryRequestImageModel transactionRequestImageModel = new TransactionSummaryRequestImageModel
            {
                HeadPost = _commonFunc.Map<TransactionSummaryHeadPost>(head),
                BodyPosts = body.Select(b => new TransactionSummaryBodyListPost
                {
                    Body = _commonFunc.Map<TransactionSummaryBodyPost>(b.Body),
                }).ToList()
            };
            // Guid.Empty means new; the same add and modify endpoints as the string-id overloads
            // are used, but with the summary request model.
            if (head.Id == Guid.Empty)
            {
                log.Info("New Transaction");
                string url = _fileConfig.BaseUrlAPI + _config.AddTransactionWithImages;


                HttpResponseMessage result = await _httpClient.PostAsJsonAsync(url, transactionRequestImageModel);
                if (result.IsSuccessStatusCode)
                {
                    string strCode = await result.Content.ReadAsStringAsync();

                    // Guid.Parse throws FormatException when the success body is not GUID text,
                    // and the head and lines then keep their old ids because the parse happens
                    // before any assignment.
                    head.Id = Guid.Parse(strCode);

                    foreach (var x in body)
                    {
                        x.Body.TransactionId = Guid.Parse(strCode);
                    }
                }
                else
                {
                    string strMessage = await result.Content.ReadAsStringAsync();
                    ErrorMessage = strMessage;
                }
                return result.IsSuccessStatusCode;
            }
            else
            {
                // Modify sends the same model with POST; on failure the body text goes to
                // ErrorMessage.
                var response = await _httpClient.PostAsJsonAsync(_fileConfig.BaseUrlAPI + _config.ModifyTransactionWithImages, transactionRequestImageModel);
                if (!response.IsSuccessStatusCode)
                {
                    ErrorMessage = await response.Content.ReadAsStringAsync();
                }
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Removes a summary document (head and rows) by its id.
        /// </summary>
        public bool RemoveTransaction(TransactionSummaryHeadEntity head) => RemoveTransaction(new TransactionHeadEntity { Id = head.Id.ToString() });

        /// <summary>
        /// Nested shape pairing a product name with a nullable opening stock, so a missing quantity
        /// stays distinct from zero.
        /// </summary>
        class OpeningStockResponse
        {
            public string ProductName { get; set; }
            public decimal? OpeningStock { get; set; }
        }

        /// <summary>
        /// Nested shape pairing a transaction head with a map from string keys to decimal average
        /// prices.
        /// </summary>
        public class RemoveTransactionWithAvgPrice
		{
            public TransactionHeadEntity head { get; set; }
            public Dictionary<string, decimal> averagePrices { get; set; }
        }
    }
}
