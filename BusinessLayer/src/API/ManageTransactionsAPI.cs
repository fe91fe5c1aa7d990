/*
 * Wraps a remote transaction service as client calls. Each method builds a request address from
 * the configured base URL plus an endpoint template from the transaction config reader, fills its
 * {name} tokens with escaped values and the selected company, and sends it through one HttpClient
 * per instance. The JSON reply becomes entity lists, heads, numbers or plain strings. Saves map
 * local head and body entities into post models through the common mapper and choose add or modify
 * by whether the head already has an Id; they then write back the server-issued Id or keep the
 * server's error text in ErrorMessage. A few lookups keep replies in the injected memory cache,
 * keyed by request address.
 */
using CommonLib;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using PagingControlProject;
using System.Net.Http.Json;
using System.Reflection;
using UnitOfWorkDemo.Core.Models.Common;
using UnitOfWorkDemo.Core.Models.Transaction;


using Common;

namespace BusinessLayer.API
{
    /// <summary>
    /// Client-side implementation of the transactions interface. Most calls read the selected
    /// company when they run rather than at construction, so a company switch affects every later
    /// call on the same instance.
    /// </summary>
    public class ManageTransactionsAPI : BusinessLayer.Interface.IManageTransactions
    {

        /// <summary>
        /// Created once in the constructor and reused by every request. No base address is set, so
        /// each call passes a full absolute address built from BaseUrlAPI.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Supplies the selected company id and the Map&lt;T&gt; conversions between local entities
        /// and the post and update models sent to the server.
        /// </summary>
        private readonly ICommonFuncDI _commonFunc;
        /// <summary>
        /// Its BaseUrlAPI is the prefix of every request address built in this class.
        /// </summary>
        private readonly CommonLib.IFileConfig _fileConfig;
        /// <summary>
        /// Holds the endpoint templates appended to BaseUrlAPI. Many of them contain {name} tokens
        /// that each method replaces before sending.
        /// </summary>
        private BusinessLayer.Services.ConfigReadTransaction _config;
        /// <summary>
        /// Used only by the batch-number product lookup, to check for a product by name before the
        /// cached fetch.
        /// </summary>
        private readonly BusinessLayer.Interface.IManageProducts _manageProducts;
        /// <summary>
        /// Shared cache for head counts and product lists. Keys are request addresses, or an
        /// address joined with extra fields.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Builds full product-search addresses, which also serve as cache keys.
        /// </summary>
        private readonly BusinessLayer.Interface.IAPIPath _apiPath;


        /// <summary>
        /// Receives the server's reply body when an image-aware add or modify fails. A successful
        /// save leaves it unchanged, so it can still hold text from an earlier failure; read it
        /// only after a false result.
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// Only fileConfig, manageProducts, memoryCache and apiPath come from the caller. The HTTP
        /// client, common helper and config reader are created here, so each instance has its own
        /// and none is shared with other instances.
        /// </summary>
        public ManageTransactionsAPI(IServiceProvider serviceProvider, IFileConfig fileConfig, BusinessLayer.Interface.IManageProducts manageProducts, IMemoryCache memoryCache, BusinessLayer.Interface.IAPIPath apiPath)
        {
            this._fileConfig = fileConfig;
            this._httpClient = new HttpClient();
            this._commonFunc = new CommonFuncDI();
            this._config = new BusinessLayer.Services.ConfigReadTransaction();
            this._manageProducts = manageProducts;
            this._memoryCache = memoryCache;
            this._apiPath = apiPath;
        }

        /// <summary>
        /// GETs the transactions for one batch of one product in the selected company and client.
        /// Each token is replaced by its escaped value, and null becomes an empty segment; a batch
        /// number A/1 goes in as A%2F1, so the slash cannot split the path. A success whose body
        /// deserializes to null gives an empty list, but a failed status returns null, so callers
        /// must handle both.
        /// </summary>
        public List<TransactionHeadListEntity> ListInventoryDetailsByBatchNumber(string batchNumber, string productId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListInventoryDetailsByBatchNumber;
            path = path.Replace("{batchNumber}", Uri.EscapeDataString(batchNumber ?? string.Empty))
                       .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty))
                       .Replace("{clientId}", Uri.EscapeDataString(Common.CommonInfo.ClientId.ToString() ?? string.Empty));
            // Result blocks the calling thread until the reply arrives. A network error surfaces
            // as an AggregateException, not as a failed status.
            var result = this._httpClient.GetAsync(path).Result;
            if (result.IsSuccessStatusCode)
            {
                // Read only after a success status, so a non-JSON error page is never parsed here.
                var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
                return response ?? new List<TransactionHeadListEntity>();
            }
            return null;
        }

        /// <summary>
        /// Reads the opening stock of one batch of a product as a decimal, building the address the
        /// same way as the batch listing. Any failed status returns 0, so a zero result can come
        /// from a real zero stock or from a failed call.
        /// </summary>
        public decimal GetOpeningStockByBatchNumber(string batchNumber, string productId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetOpeningStockByBatchNumber;
            path = path.Replace("{batchNumber}", Uri.EscapeDataString(batchNumber ?? string.Empty))
                       .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty))
                       .Replace("{clientId}", Uri.EscapeDataString(Common.CommonInfo.ClientId.ToString() ?? string.Empty));

            var result = this._httpClient.GetAsync(path).Result;
            if (result.IsSuccessStatusCode)
            {
                var response = result.Content.ReadFromJsonAsync<decimal>().Result;
                return response;

            }
            return 0;
        }
        /// <summary>
        /// Synchronous save that also reports the head Id. It runs AddOrModifyTransactionAsync
        /// without images, blocks on it, then copies head.Id. The add path overwrites head.Id with
        /// the server-issued Id on success. On modify it is the Id the head already had, and after
        /// a failed add it stays null or empty.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, out string transactionHeadId, bool autoSync = false)
        {
            transactionHeadId = null;
            bool isSaved = this.AddOrModifyTransactionAsync(head, body).Result;
            transactionHeadId = head.Id;
            return isSaved;
        }

        /// <summary>
        /// Synchronous form that passes the images through to AddOrModifyTransactionAsync and
        /// blocks for the outcome. Failure text, if any, is left in ErrorMessage.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            bool isSaved = this.AddOrModifyTransactionAsync(head, body, imageModels).Result;
            return isSaved;
        }

        /// <summary>
        /// Always posts a new transaction to the add-with-images endpoint, whatever head.Id holds.
        /// The head's company is first overwritten with the selected company, so a head carried
        /// over from another company is saved under the current one. On success the reply body,
        /// read as plain text, becomes head.Id and the TransactionId of every body line. On failure
        /// the body text goes to ErrorMessage.
        /// </summary>
        public async Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            head.CompanyId = CommonInfo.SelectedCompanyId;
            log.Info("New Transaction");
            string path = this._fileConfig.BaseUrlAPI + _config.AddTransactionWithImages;

            List<TransactionProductCodePost> transProductPost = new List<TransactionProductCodePost>();
            // This is the same flattening as in AddOrModifyTransactionAsync, which decides whether
            // any codes are sent. Each line's post then carries only its own codes.
            if (body?.FirstOrDefault()?.ProductCode != null)
            {
                //loop and take 1 dimensional list of product code
                foreach (var productCodes in body.Select(x => x.ProductCode))
                {
                    foreach (var productCode in productCodes)
                    {
                        TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                        transProductPost.Add(transactionProductCodePost);
                    }
                }
            }


            // Builds the request from the mapped head, one post per body line and the images as
            // given; body must not be null here. Worked case: two lines with codes [a] and [b, c]
            // give a flattened count of 3, so line one posts [a] and line two posts [b, c]. If no
            // line has codes the count is 0 and every line gets that same empty list. The
            // flattened list is never sent on its own.
            var data = new TransactionRequestImageModel
            {
                HeadPost = this._commonFunc.Map<TransactionHeadPost>(head),
                BodyPosts = body.Select(b => new TransactionBodyListPost
                {
                    Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                    ProductCode = transProductPost.Count == 0 ? transProductPost : b.ProductCode?.Select(pc => this._commonFunc.Map<TransactionProductCodePost>(pc)).ToList() ?? new List<TransactionProductCodePost>()
                }).ToList(),
                Images = imageModels
            };
         
            // PostAsJsonAsync serializes the model with the web JSON defaults, so the images
            // travel inside the same JSON body as head and lines.
            var result = await this._httpClient.PostAsJsonAsync(path, data);
            if (result.IsSuccessStatusCode)
            {
                // The whole reply body is taken as the Id without parsing, so the server's text is
                // stored exactly as it arrives.
                string Id = await result.Content.ReadAsStringAsync();
                head.Id = Id;
                // Stamping each line with the new Id keeps the local line objects tied to the
                // saved head without a reload.
                foreach (var r in body)
                {
                    r.Body.TransactionId = Id;
                }
            }
            else
            {

                var errorMessage = await result.Content.ReadAsStringAsync();
                ErrorMessage = errorMessage;
            }
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts changes to an existing transaction to the modify-with-images endpoint; head.Id
        /// travels inside the mapped head and is not checked here. body must hold at least one
        /// line, because the first line decides whether any codes go out: if its ProductCode is
        /// null, no line sends codes. Otherwise each line's codes are mapped and stamped with that
        /// line's Body.Id. Returns true on success; on failure the body text goes to ErrorMessage,
        /// and nothing is written back to head or body.
        /// </summary>
        public async Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            head.CompanyId = CommonInfo.SelectedCompanyId;
            string path = this._fileConfig.BaseUrlAPI + _config.ModifyTransactionWithImages;


            // Keyed by the body line object itself, so the lookup when building posts finds each
            // line's own list.
            var transProductPost = new Dictionary<TransactionBodyListEntity, List<TransactionProductCodePost>>();
            if (body.FirstOrDefault().ProductCode != null)
            {
                foreach (var bodyLine in body)
                {
                    transProductPost[bodyLine] = new List<TransactionProductCodePost>();
                    foreach (var productCode in bodyLine.ProductCode)
                    {
                        TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                        // Each code is tied to the Id of the body line it came from.
                        transactionProductCodePost.TransactionBodyId = bodyLine.Body.Id;
                        transProductPost[bodyLine].Add(transactionProductCodePost);
                    }
                }
            }

            // A line with no dictionary entry posts an empty code list. When the first line had no
            // codes, that is every line.
            var data = new TransactionRequestImageModel
            {
                HeadPost = this._commonFunc.Map<TransactionHeadPost>(head),
                BodyPosts = body.Select(b => new TransactionBodyListPost
                {
                    Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                    ProductCode = transProductPost.GetValueOrDefault(b) ?? new List<TransactionProductCodePost>()
                }).ToList(),
                Images = imageModels
            };

            var result = await this._httpClient.PostAsJsonAsync(path, data);
            if (result.IsSuccessStatusCode)
            {
                return result.IsSuccessStatusCode;
            }
            else
            {
                ErrorMessage = await result.Content.ReadAsStringAsync();
                return false;

            }
        }

        /// <summary>
        /// Chooses add or modify by head.Id, where null or empty means new. The add branch matches
        /// AddTransactionAsync and the modify branch matches ModifyTransactionAsync, except that
        /// both also copy head.Address into the mapped head's PartyAddress before sending. Both
        /// branches overwrite the head's company with the selected one first.
        /// </summary>
        public async Task<bool> AddOrModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            head.CompanyId = CommonInfo.SelectedCompanyId;

            if (string.IsNullOrEmpty(head.Id))
            {
                log.Info("New Transaction");
                string path = this._fileConfig.BaseUrlAPI + _config.AddTransactionWithImages;

                // Product codes from all lines are flattened into one list, which decides whether
                // any codes are sent. Each line's post then carries only its own codes.
                List<TransactionProductCodePost> transProductPost = new List<TransactionProductCodePost>();
                // For an empty body this check fails, no codes are gathered, and the request
                // carries no lines.
                if (body?.FirstOrDefault()?.ProductCode != null)
                {
                    //loop and take 1 dimensional list of product code
                    foreach (var productCodes in body.Select(x => x.ProductCode))
                    {
                        foreach (var productCode in productCodes)
                        {
                            TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                            transProductPost.Add(transactionProductCodePost);
                        }
                    }
                }


                // Same per-line code choice as in AddTransactionAsync. An empty flattened list
                // makes every line post that empty list; otherwise each line maps its own codes.
                var data = new TransactionRequestImageModel
                {
                    HeadPost = this._commonFunc.Map<TransactionHeadPost>(head),
                    BodyPosts = body.Select(b => new TransactionBodyListPost
                    {
                        Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = transProductPost.Count == 0 ? transProductPost : b.ProductCode?.Select(pc => this._commonFunc.Map<TransactionProductCodePost>(pc)).ToList() ?? new List<TransactionProductCodePost>()
                    }).ToList(),
                    Images = imageModels
                };
                // Set after mapping, so head.Address replaces whatever the mapper put into
                // PartyAddress.
                data.HeadPost.PartyAddress = head.Address;
                var result = await this._httpClient.PostAsJsonAsync(path, data);
                if (result.IsSuccessStatusCode)
                {
                    // The plain-text reply becomes the head Id and each line's TransactionId; the
                    // out-parameter overload reads that Id back.
                    string Id = await result.Content.ReadAsStringAsync();
                    head.Id = Id;
                    foreach (var r in body)
                    {
                        r.Body.TransactionId = Id;
                    }
                }
                else
                {

                    var errorMessage = await result.Content.ReadAsStringAsync();
                    ErrorMessage = errorMessage;
                }
                return result.IsSuccessStatusCode;
            }
            else
            {

                // Modify branch: head.Id is non-empty here and is sent inside the mapped head.
                string path = this._fileConfig.BaseUrlAPI + _config.ModifyTransactionWithImages;
                var transProductPost = new Dictionary<TransactionBodyListEntity, List<TransactionProductCodePost>>();
                // body must hold at least one line here. The first line's ProductCode decides for
                // all lines whether codes are sent.
                if (body.FirstOrDefault().ProductCode != null)
                {
                    foreach (var bodyLine in body)
                    {
                        transProductPost[bodyLine] = new List<TransactionProductCodePost>();
                        foreach (var productCode in bodyLine.ProductCode)
                        {
                            TransactionProductCodePost transactionProductCodePost = _commonFunc.Map<TransactionProductCodePost>(productCode);
                            // Each code is tied to the Id of the body line it came from.
                            transactionProductCodePost.TransactionBodyId = bodyLine.Body.Id;
                            transProductPost[bodyLine].Add(transactionProductCodePost);
                        }
                    }
                }

                var data = new TransactionRequestImageModel
                {
                    HeadPost = this._commonFunc.Map<TransactionHeadPost>(head),
                    BodyPosts = body.Select(b => new TransactionBodyListPost
                    {
                        Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = transProductPost.GetValueOrDefault(b) ?? new List<TransactionProductCodePost>()
                    }).ToList(),
                    Images = imageModels
                };
                // As in the add branch, the address is copied onto the mapped head after mapping
                // so it is not lost.
                data.HeadPost.PartyAddress = head.Address;
                var result = await this._httpClient.PostAsJsonAsync(path, data);
                if (result.IsSuccessStatusCode)
                {
                    return result.IsSuccessStatusCode;
                }
                else
                {
                    ErrorMessage = await result.Content.ReadAsStringAsync();
                    return false;

                }
            }
        }

        /// <summary>
        /// Stamps a body line before a payment save with company, updated flag, update time and
        /// user. IsUpdated is the inverse of autoSync, so the default false marks the line as
        /// updated. A line whose Id is "0" or empty counts as new. It gets creation data and two
        /// separately generated Guids, one kept as Guid and one stored as text in Id, so the two
        /// values differ.
        /// </summary>
        private void UpdateCommonPropertiesForBody(TransactionBodyListEntity x, string companyId, bool autoSync = false)
        {
            x.Body.CompanyId = companyId;
            x.Body.IsUpdated = !autoSync;
            x.Body.LastUpdatedTime = DateTime.Now;
            // Falls back to the machine name held in CommonInfo when no user is logged in.
            x.Body.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            if (x.Body.Id == "0" || string.IsNullOrEmpty(x.Body.Id))
            {
                // CreatedBy takes the machine name from the operating system through Environment.
                // The LastUpdatedBy fallback above reads it from CommonInfo instead.
                x.Body.CreatedBy = Environment.MachineName;
                x.Body.CreatedTime = DateTime.Now;

                x.Body.Guid = Guid.NewGuid();
                x.Body.Id = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Saves a payment together with the invoice it settles. Both heads and every payment line
        /// get the selected company, and each line is stamped by UpdateCommonPropertiesForBody
        /// before mapping. An empty payment head Id posts payment, lines and invoice head to the
        /// add-for-payment endpoint; otherwise payment and lines are PUT to the modify endpoint
        /// without the invoice head. Both send AutoSync true. Only the HTTP status is returned: no
        /// Id is written back and ErrorMessage is not touched.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead)
        {
            paymentHead.CompanyId = CommonInfo.SelectedCompanyId;
            invoiceHead.CompanyId = CommonInfo.SelectedCompanyId;
            paymentBody.ForEach(x => { x.Body.CompanyId = CommonInfo.SelectedCompanyId; });
            // The company set just above is set again here with the same value. This pass also
            // stamps the update fields and gives new lines their Ids, which must happen before the
            // lines are mapped.
            paymentBody.ForEach(x => { this.UpdateCommonPropertiesForBody(x, CommonInfo.SelectedCompanyId); });

            if (string.IsNullOrEmpty(paymentHead.Id))
            {
                string path = this._fileConfig.BaseUrlAPI + _config.AddTransactionForPayment;
                // Product codes are mapped as one list per line, without the body-line Id stamping
                // done in the image-aware modify.
                var data = new TransactionRequest
                {
                    Head = this._commonFunc.Map<TransactionHeadPost>(paymentHead),
                    Body = paymentBody.Select(b => new TransactionBodyListPost
                    {
                        Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = this._commonFunc.Map<List<TransactionProductCodePost>>(b.ProductCode)
                    }).ToList(),
                    InvoiceHead = this._commonFunc.Map<TransactionHeadPost>(invoiceHead),
                    AutoSync = true
                };

                // Blocks on the post; the reply body is not read.
                var result = this._httpClient.PostAsJsonAsync(path, data).Result;
                return result.IsSuccessStatusCode;
            }
            else
            {
                string path = this._fileConfig.BaseUrlAPI + _config.ModifyTransactionForPayment;

                // Uses the update head model, where the add branch maps the head to the post
                // model.
                var updateData = new TransactionRequestUpdate
                {
                    Head = this._commonFunc.Map<TransactionHeadUpdate>(paymentHead),
                    Body = paymentBody.Select(b => new TransactionBodyListPost
                    {
                        Body = this._commonFunc.Map<TransactionBodyPost>(b.Body),
                        ProductCode = this._commonFunc.Map<List<TransactionProductCodePost>>(b.ProductCode)
                    }).ToList(),

                    AutoSync = true
                };
                var result = this._httpClient.PutAsJsonAsync(path, updateData).Result;
                return result.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Saves only a head, without lines. A missing Id posts a new head; otherwise the head is
        /// PUT as an update. Returns false on a failed status and true otherwise. No Id is read
        /// from the reply, so head.Id stays empty after an add.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity head)
        {
            if (string.IsNullOrEmpty(head.Id))
            {
                string path = this._fileConfig.BaseUrlAPI + _config.AddTransactionHead;
                var data = this._commonFunc.Map<TransactionHeadPost>(head);
                var result = this._httpClient.PostAsJsonAsync(path, data).Result;
                if (!result.IsSuccessStatusCode)
                {
                    return false;
                }
            }
            else
            {
                //update
                string path = this._fileConfig.BaseUrlAPI + _config.ModifyTransactionHead;
                var data = this._commonFunc.Map<TransactionHeadUpdate>(head);
                var result = this._httpClient.PutAsJsonAsync(path, data).Result;
                if (!result.IsSuccessStatusCode)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds a head by receipt number and transaction type in the selected company. The type
        /// goes into the path as its integer value, so an enum member with value 3 is sent as 3. On
        /// success it returns the head of the first list entry, or a new empty head when the list
        /// is null, empty or has no head. A failed status returns null, so callers must check both.
        /// </summary>
        public TransactionHeadEntity GetHead(string receiptNumber, TransactionType transactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum;
            path = path.Replace("{transactionType}", ((int)transactionType).ToString())
                       .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.IsSuccessStatusCode)
            {
                var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
                return response?.FirstOrDefault()?.Head ?? new TransactionHeadEntity();
            }
            return null;
        }

        /// <summary>
        /// Async form of GetHead with an early exit: a null or empty receipt number returns null
        /// and sends nothing. The GET itself blocks on Result; only the body read is awaited.
        /// Results follow GetHead: the first head, a new empty head for an empty reply, or null on
        /// a failed status.
        /// </summary>
        public async Task<TransactionHeadEntity> GetHeadAsync(string receiptNumber, TransactionType transactionType)
        {
            try
            {
                if (string.IsNullOrEmpty(receiptNumber))
                {
                    return null;
                }
                string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
                string path = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum;
                path = path.Replace("{transactionType}", ((int)transactionType).ToString())
                           .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                           .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
                var result = this._httpClient.GetAsync(path).Result;
                if (result.IsSuccessStatusCode)
                {
                    var response = await result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>();
                    return response?.FirstOrDefault()?.Head ?? new TransactionHeadEntity();
                }
                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Reads a product's name and opening stock for the selected company as a pair.
        /// GetFromJsonAsync throws on a failed status, and that exception reaches the caller
        /// wrapped by Result. A null reply gives (null, null).
        /// </summary>
        public (string, decimal?) GetOpeningStock(string productId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetOpeningStock;
            path = path.Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<OpeningStockResponse>(path).Result;
            return (response?.ProductName, response?.OpeningStock);
        }

        /// <summary>
        /// Asks for a partner's previous balance up to a receipt. Both flags are lowercased, so
        /// true goes in as true rather than True. A failed status returns 0.
        /// </summary>
        public decimal GetPreviousBalance(string partnerId, bool isCustomer, bool isDealer, string receiptNumber)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetPreviousBalance;
            path = path.Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                       .Replace("{isCustomer}", isCustomer.ToString().ToLower())
                       .Replace("{isDealer}", isDealer.ToString().ToLower())
                       .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (!result.IsSuccessStatusCode) return 0;
            var balance = result.Content.ReadFromJsonAsync<decimal>().Result;
            return balance;
        }

        /// <summary>
        /// Reads the remaining quantity of a product in the selected company, optionally measured
        /// against a receipt. A null receipt number leaves that segment empty. A failed status
        /// throws from GetFromJsonAsync instead of returning 0.
        /// </summary>
        public decimal GetRemainingQuantity(string productId, string receiptNumber = null)
        {
            string companyId = System.Convert.ToString(_commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetRemainingQuantityWithReceipt;
            path = path.Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                      .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                      .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<decimal>(path);
            return result.Result;
        }

        /// <summary>
        /// Posts the paging and sort settings, converted to the API form, and gets the sale heads
        /// for an account type. The account type is written into the query as its enum text. A
        /// failed status or a null reply gives an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> GetSale(SortData sortData, AccountType accountType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.GetSale}?accountType={accountType}";

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;

            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            return result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result
                   ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists the lines of one transaction in the selected company. A null reply becomes an
        /// empty list, and a failed status throws from GetFromJsonAsync.
        /// </summary>
        public List<TransactionBodyListEntity> ListBody(string transactionId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListBody;
            path = path.Replace("{transactionId}", Uri.EscapeDataString(transactionId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(path).Result;
            return result ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Awaited form of ListBody, with the same address and the same results.
        /// </summary>
        public async Task<List<TransactionBodyListEntity>> ListBodyAsync(string transactionId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListBody;
            path = path.Replace("{transactionId}", Uri.EscapeDataString(transactionId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = await this._httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(path);
            return result ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Lists body lines by a body Id; the argument fills the {bodyId} token.
        /// </summary>
        public List<TransactionBodyListEntity> ListBodyById(string Id)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListBodyById;
            path = path.Replace("{bodyId}", Uri.EscapeDataString(Id ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(path).Result;
            return result ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Returns every head that matches a receipt number and type, while GetHead keeps only the
        /// first. A failed status throws here, because GetFromJsonAsync is used; GetHead returns
        /// null instead.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(string receiptNumber, TransactionType transactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByTransactionTypeNReceiptNum;
            path = path.Replace("{transactionType}", ((int)transactionType).ToString())
                       .Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Posts sort settings and gets the heads for a vehicle number, with the flags and account
        /// type in the query. The booleans come from bool.ToString and read True or False, unlike
        /// the lowercased tokens elsewhere. A failed status or a null reply gives an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> GetVehicleDetail(string vehicleNumber, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.GetVehicleDetail}?vehicleNumber={vehicleNumber}&isCustomer={isCustomer}&isDealer={isDealer}&accountType={accountType}&isLastPriceCall={isLastPriceCall}";

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists every head of one type; no company goes into this address.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(TransactionType transactionType)
        {
            string path = this._fileConfig.BaseUrlAPI + _config.ListAllHeadByTransactionType;
            path = path.Replace("{transactionType}", ((int)transactionType).ToString());
            // Removes any & or ? left at the end of the filled template, so an address ending
            // X?type=3& is sent as X?type=3.
            path = path.TrimEnd('&', '?');
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Ledger listing for one partner, with sort settings in the body and partner, flags and
        /// account type in the query. partnerId is escaped without a null fallback, and
        /// Uri.EscapeDataString throws ArgumentNullException on null, so a partner id is required.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadLedger}?partnerId={Uri.EscapeDataString(partnerId)}&isCustomer={isCustomer}&isDealer={isDealer}&accountType={accountType}&isLastPriceCall={isLastPriceCall}";

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Awaited form of the ledger listing above, with the same address, body and empty-list
        /// fallback.
        /// </summary>
        public async Task<List<TransactionHeadListEntity>> ListHeadAsync(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadLedger}?partnerId={Uri.EscapeDataString(partnerId)}&isCustomer={isCustomer}&isDealer={isDealer}&accountType={accountType}&isLastPriceCall={isLastPriceCall}";

            var result = await this._httpClient.PostAsJsonAsync(path, sortApi);
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = await result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>();
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists a partner's heads of one type. sortData is cast with as, so a value of another
        /// type reaches the converter as null. The type goes in as its enum text and getGSTInvoice
        /// as True or False.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(string partnerId, TransactionType transactionType, object sortData, bool getGSTInvoice)
        {
            var sortDataAPI = CommonBusniess.ConvertToSortDataAPI(sortData as SortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadByPartnerId}?partnerId={Uri.EscapeDataString(partnerId)}&transactionType={transactionType}&getGSTInvoice={getGSTInvoice}";

            var result = this._httpClient.PostAsJsonAsync(path, sortDataAPI).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }


        /// <summary>
        /// Gets one page of heads of a type, with the page start and size in the query and the sort
        /// settings in the body. When the converted sort data carries the company id "1", no
        /// request is made and an empty list is returned.
        /// </summary>
        public List<TransactionHeadListEntity> ListHead(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            if (sortApi.CompanyId == "1")
            {
                return new List<TransactionHeadListEntity>();
            }
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadTransactionTypeByRange}?startingIndex={startingIndex}&numberOfRecords={numberOfRecords}&transactionType={transactionType}";
         
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;

            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Paged listing like the one above, but awaited. The sort company is set to the selected
        /// company and the sort column to ReceiptNumber before the check, so the "1" test here
        /// compares the selected company.
        /// </summary>
        public async Task<List<TransactionHeadListEntity>> ListHead<T>(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            sortApi.CompanyId = Common.CommonInfo.SelectedCompanyId;
            sortApi.ColumnName = "ReceiptNumber";
            if (sortApi.CompanyId == "1")
            {
                return new List<TransactionHeadListEntity>();
            }
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadAsync}?startingIndex={startingIndex}&numberOfRecords={numberOfRecords}&transactionType={transactionType}";

            var result = await this._httpClient.PostAsJsonAsync(path, sortApi);

            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = await result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>();
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Posts the sort settings and reads how many heads of a type there are. On success the
        /// count is stored in the memory cache under the request address, which holds only the
        /// type, and then returned. A failed status returns 0 and leaves the cache untouched.
        /// </summary>
        public int ListHeadCount(object sortData, TransactionType transactionType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadCount}?transactionType={transactionType}";

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;

            if (!result.IsSuccessStatusCode)
                return 0;

            var response = result.Content.ReadFromJsonAsync<int>().Result;
            CacheStorage.AddInCache(this._memoryCache, path, response);
            return response;
        }

        /// <summary>
        /// Awaits the post but blocks on the body read through Result. Caching and the 0 fallback
        /// match ListHeadCount.
        /// </summary>
        public async Task<int> ListHeadCountAsync(object sortData, TransactionType transactionType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            string apiPath = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadCount}?transactionType={transactionType}";

            var result = await this._httpClient.PostAsJsonAsync(apiPath, sortApi);

            if (!result.IsSuccessStatusCode)
                return 0;

            int response = result.Content.ReadFromJsonAsync<int>().Result;
            CacheStorage.AddInCache(this._memoryCache, apiPath, response);
            return response;
        }

        /// <summary>
        /// Copies searchText into the converted sort settings, posts them and reads a page of
        /// inventory lines; page start and size fill the template tokens. A failed status or a null
        /// reply gives an empty list.
        /// </summary>
        public List<TransactionBodyListEntity> ListInventory(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            sortApi.SearchText = searchText;
            string path = _fileConfig.BaseUrlAPI + _config.ListInventory;
            path = path.Replace("{startingIndex}", startingIndex.ToString())
                       .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionBodyListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionBodyListEntity>>().Result;
            return response ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Same request as ListInventory. The post blocks on Result and only the body read is
        /// awaited.
        /// </summary>
        public async Task<List<TransactionBodyListEntity>> ListInventoryAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            sortApi.SearchText = searchText;
            string path = _fileConfig.BaseUrlAPI + _config.ListInventory;
            path = path.Replace("{startingIndex}", startingIndex.ToString())
                       .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionBodyListEntity>();

            var response = await result.Content.ReadFromJsonAsync<List<TransactionBodyListEntity>>();
            return response ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Inventory page narrowed by category and subcategory ids, each escaped into its token
        /// with null turned into an empty segment. The categorydId parameter fills the {categoryId}
        /// token.
        /// </summary>
        public List<TransactionBodyListEntity> ListInventoryByCategory(string searchText, int startingIndex, int numberOfRecords, object sortData, string categorydId, string subcategoryId)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            sortApi.SearchText = searchText;
            string path = _fileConfig.BaseUrlAPI + _config.ListInventoryByCategory;
            path = path.Replace("{startingIndex}", startingIndex.ToString())
                       .Replace("{numberOfRecords}", numberOfRecords.ToString())
                       .Replace("{categoryId}", Uri.EscapeDataString(categorydId ?? string.Empty))
                       .Replace("{subcategoryId}", Uri.EscapeDataString(subcategoryId ?? string.Empty));
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionBodyListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionBodyListEntity>>().Result;
            return response ?? new List<TransactionBodyListEntity>();
        }

        /// <summary>
        /// Counts the inventory rows matching searchText in the selected company. The search text
        /// travels in the address, not in a body, and a failed status throws from GetFromJsonAsync.
        /// </summary>
        public int ListInventoryCount(string searchText)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListInventoryCount;
            path = path.Replace("{searchText}", Uri.EscapeDataString(searchText ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<int>(path).Result;
            return result;
        }

        /// <summary>
        /// Awaited form of ListInventoryCount.
        /// </summary>
        public async Task<int> ListInventoryCountAsync(string searchText)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListInventoryCount;
            path = path.Replace("{searchText}", Uri.EscapeDataString(searchText ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = await this._httpClient.GetFromJsonAsync<int>(path);
            return result;
        }

        /// <summary>
        /// Lists the transactions behind one product's inventory in the selected company. A failed
        /// status throws, and a null reply gives an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> ListInventoryDetails(string productId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListInventoryDetails;
            path = path.Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Posts sort settings and lists partner transactions for an account type, which is passed
        /// in the query as enum text.
        /// </summary>
        public List<TransactionHeadListEntity> ListPartnerTransactions(SortData sortData, AccountType accountType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListPartnerTransactions}?accountType={accountType}";
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Paged partner-transaction listing. sortData is read directly for InvoiceType, so it must
        /// not be null, and a missing invoice type is sent as 0. The account type fills its token
        /// as enum text and CreditCashBoth as lowercase true or false.
        /// </summary>
        public List<TransactionHeadListEntity> ListPartnerTransactions(string searchText, int startIndex, int numberOfRecord, SortData sortData, AccountType accountType, bool CreditCashBoth = false)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            sortApi.InvoiceType = sortData.InvoiceType ?? 0;
            sortApi.SearchText = searchText;
            string path = _fileConfig.BaseUrlAPI + _config.ListPartnerTransactionsByRange;
            path = path.Replace("{startIndex}", startIndex.ToString())
                       .Replace("{numberOfRecord}", numberOfRecord.ToString())
                       .Replace("{accountType}", accountType.ToString())
                       .Replace("{creditCashBoth}", CreditCashBoth.ToString().ToLower());

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Counts partner transactions in the selected company; only the company token is filled.
        /// </summary>
        public int ListPartnerTransactionsCount()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListPartnerTransactionsCount;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<int>(path).Result;
            return result;
        }

        /// <summary>
        /// Gets the next receipt number for a transaction type as raw text. The {isGSTInvoice}
        /// token is always filled with true. Only status 200 counts: any other status, including
        /// other success codes such as 204, returns the string "0".
        /// </summary>
        public string NextReceiptNumber(TransactionType transactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.NextReceiptNumber;
            path = path.Replace("{transactionType}", ((int)transactionType).ToString())
                       .Replace("{isGSTInvoice}", "true")
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Awaited form of NextReceiptNumber, with the same fallback to "0".
        /// </summary>
        public async Task<string> NextReceiptNumberAsync(TransactionType transactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.NextReceiptNumber;
            path = path.Replace("{transactionType}", ((int)transactionType).ToString())
                       .Replace("{isGSTInvoice}", "true")
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = await this._httpClient.GetAsync(path);
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = await result.Content.ReadAsStringAsync();
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Reads the highest bill number for the selected company as raw text; any status other
        /// than 200 gives "0". The Max...Number readers below follow the same pattern, each against
        /// its own endpoint.
        /// </summary>
        public string MaxBillNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxBillNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest bill-of-material number; "0" on any status but 200.
        /// </summary>
        public string MaxBillOfMaterialNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxBillOfMaterialNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest credit note number for the selected company; "0" on any status but 200.
        /// </summary>
        public string MaxCreditNoteNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxCreditNoteNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest debit note number; same fallback to "0".
        /// </summary>
        public string MaxDebitNoteNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxDebitNoteNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest delivery challan number; same fallback to "0".
        /// </summary>
        public string MaxDeliveryChallanNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxDeliveryChallanNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest expense number; same fallback to "0".
        /// </summary>
        public string MaxExpenseNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxExpenseNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest invoice number. The GST choice fills {isGSTInvoice} in lowercase, so the server
        /// receives true or false.
        /// </summary>
        public string MaxInvoiceNumber(bool isGSTInvoice)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxInvoiceNumber;
            path = path.Replace("{isGSTInvoice}", isGSTInvoice.ToString().ToLower())
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest payment number. isPaymentIn picks the direction and is filled in lowercase; "0"
        /// on any status but 200.
        /// </summary>
        public string MaxPaymentNumber(bool isPaymentIn)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxPaymentNumber;
            path = path.Replace("{isPaymentIn}", isPaymentIn.ToString().ToLower())
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Next payment number rather than the highest, with the same token handling and fallback
        /// as MaxPaymentNumber.
        /// </summary>
        public string NextPaymentNumber(bool isPaymentIn)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.NextPaymentNumber;
            path = path.Replace("{isPaymentIn}", isPaymentIn.ToString().ToLower())
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest purchase order number; same fallback to "0".
        /// </summary>
        public string MaxPurchaseOrderNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxPurchaseOrderNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest purchase return number; same fallback to "0".
        /// </summary>
        public string MaxPurchaseReturnNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxPurchaseReturnNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest quotation number; same fallback to "0".
        /// </summary>
        public string MaxQuotationNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxQuotationNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest sale return number; same fallback to "0".
        /// </summary>
        public string MaxSaleReturnNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxSaleReturnNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Highest work order entry number; same fallback to "0".
        /// </summary>
        public string MaxWorkOrderEntryNumber()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.MaxWorkOrderEntryNumber;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var response = result.Content.ReadAsStringAsync().Result;
                return response ?? string.Empty;
            }
            return "0";
        }

        /// <summary>
        /// Soft-deletes a transaction by sending DELETE to the address filled with the selected
        /// company and head.Id. A failed status returns false. Otherwise the server's JSON boolean
        /// is returned, so a success status can still yield false.
        /// </summary>
        public bool RemoveTransaction(TransactionHeadEntity head, Dictionary<string, decimal> averagePrices = null)
        {

            string path = _fileConfig.BaseUrlAPI + _config.DeleteTransactionSoft;
            path = path.Replace("{companyId}", Uri.EscapeDataString(Common.CommonInfo.SelectedCompanyId ?? string.Empty))
                       .Replace("{transactionId}", Uri.EscapeDataString(head.Id ?? string.Empty));

            // new Uri(path) needs an absolute address, so BaseUrlAPI must carry scheme and host or
            // this throws UriFormatException.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(path)
            };

            var result = this._httpClient.SendAsync(request).Result;
            if (!result.IsSuccessStatusCode) return false;
            var response = result.Content.ReadFromJsonAsync<bool>().Result;
            return response;
        }

        /// <summary>
        /// Posts sort settings and reads transaction totals for an account type, returned as a list
        /// of heads; failure gives an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> TotalTransaction(SortData sortData, AccountType accountType)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);
            string path = $"{_fileConfig.BaseUrlAPI}{_config.TotalTransaction}?accountType={accountType}";
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();

            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Returns batch numbers with remaining quantity for a product, going through the memory
        /// cache. The key is the product-search address from _apiPath plus productId and searchText
        /// joined by |, for example address|42|red. If IsProductAlreadyExistByNameOnly finds no
        /// product, the batch list is first fetched from the batch endpoint and stored under that
        /// key. A cached value for the key is then returned; only when none exists is the sort data
        /// posted to the product-search address, and that reply is cached and returned.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantityForBatchNumber(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            string apiPath = null;


            // This path is the request address. The cache key adds productId and searchText, so
            // calls that differ in either get their own cache entry.
            apiPath = this._apiPath.GetAPIPathForProducts(productName, startIndex, numberOfRecords);
            string cacheKey = apiPath + "|" + productId + "|" + searchText;

            var existingProducts = this._manageProducts.IsProductAlreadyExistByNameOnly(productId, productName, null, null);
            if (existingProducts.Count == 0)
            {
                List<ProductBatchNumberListEntity> productBatchNumberListEntities = this.ListBatchNumbersWithRemainingQuantity(productId, productName, searchText, startIndex, numberOfRecords, sortData);
                // The key is the path plus product id and search text. A later call with the same
                // values reads this list back instead of calling the server.
                CacheStorage.AddInCache(this._memoryCache, cacheKey, productBatchNumberListEntities);
            }

            // A cache entry for this key ends the method here, whether it was stored just above or
            // left by an earlier call with the same address, product and search text.
            if (apiPath != null && CacheStorage.GetVal(this._memoryCache, cacheKey, out List<ProductBatchNumberListEntity>? products) is not null) return products;

            var result = this._httpClient.PostAsJsonAsync(apiPath, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<ProductBatchNumberListEntity>();
            else
            {
                var response = result.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result;
                // The reply is handed to the cache as read, before the empty-list fallback is
                // applied to the return value.
                CacheStorage.AddInCache(this._memoryCache, cacheKey, response);
                return response ?? new List<ProductBatchNumberListEntity>();
            }
        }

        /// <summary>
        /// Posts sort settings to the batch endpoint, with page start, page size, product name and
        /// product id escaped into the template. No company token is filled and nothing is cached.
        /// A failed status or a null reply gives an empty list.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListBatchNumbersWithRemainingQuantity(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            var sortApi = CommonBusniess.ConvertToSortDataAPI((SortData)sortData);
            string path = _fileConfig.BaseUrlAPI + _config.ListBatchNumbersWithRemainingQuantity;
            path = path.Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                       .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()))
                       .Replace("{productName}", Uri.EscapeDataString(productName ?? string.Empty))
                       .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty));
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<ProductBatchNumberListEntity>();
            else
            {
                var response = result.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result;
                return response ?? new List<ProductBatchNumberListEntity>();
            }

        }

        /// <summary>
        /// Reads one head by Id through the by-id-and-updated endpoint. A null reply becomes a new
        /// empty head, while a failed status throws from GetFromJsonAsync.
        /// </summary>
        public TransactionHeadEntity GetHeadByIdAndUpdated(string Id)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetHeadByIdAndUpdated;
            path = path.Replace("{id}", Uri.EscapeDataString(Id ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<TransactionHeadEntity>(path).Result;
            return response ?? new TransactionHeadEntity();
        }

        /// <summary>
        /// Reads one head by Id through its own endpoint, with the same fallbacks as
        /// GetHeadByIdAndUpdated.
        /// </summary>
        public TransactionHeadEntity GetHeadWithId(string Id)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetHeadWithId;
            path = path.Replace("{id}", Uri.EscapeDataString(Id ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<TransactionHeadEntity>(path).Result;

            return response ?? new TransactionHeadEntity();
        }

        /// <summary>
        /// Lists heads by date for the selected company. When the company id text is "1", an empty
        /// list is returned without a request, as in the paged head listings.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByDate()
        {
            string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            if (companyId == "1")
            {
                return new List<TransactionHeadListEntity>();
            }
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByDate;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Looks up heads by a set of Guids. A null or empty list returns an empty list before any
        /// request. Each Guid becomes its own guids= pair, so two Guids produce
        /// ?guids=g1&amp;guids=g2&amp;companyId=c.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByGuids(List<Guid> guids)
        {

            string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string basePath = _fileConfig.BaseUrlAPI + _config.ListHeadByGuids;
            if (guids == null || guids.Count == 0)
            {
                return new List<TransactionHeadListEntity>();
            }
            // Join Guids into query string
            var guidQuery = string.Join("&", guids.Select(g => "guids=" + Uri.EscapeDataString(g.ToString())));
            var path = $"{basePath}?{guidQuery}&companyId={Uri.EscapeDataString(companyId ?? string.Empty)}";
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists heads marked as updated. The company goes in as a query value appended to the
        /// endpoint, not as a template token.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadUpdated()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadUpdated + $"?companyId={System.Uri.EscapeDataString(companyId ?? string.Empty)}";
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;

            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists every head of the selected company, with the company passed as a query value.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadAll()
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadAll + $"?companyId={System.Uri.EscapeDataString(companyId ?? string.Empty)}";
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;

            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Finds the payment heads that refer to a receipt number; both values are escaped into the
        /// query.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadPaymentByReference(string receiptNumber)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListHeadPaymentByReference}?receiptNumber={Uri.EscapeDataString(receiptNumber ?? string.Empty)}&companyId={Uri.EscapeDataString(companyId ?? string.Empty)}";
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists the heads whose reference receipt number matches; the number is filled into the
        /// template.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByReferenceReceipt(string referenceReceiptNumber)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByReferenceReceipt;
            path = path.Replace("{referenceReceiptNumber}", Uri.EscapeDataString(referenceReceiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Reads one head list entity by Id. A success returns the reply, or a new empty entity
        /// when it deserializes to null. A failed status returns null.
        /// </summary>
        public TransactionHeadListEntity GetSingleHeadById(string id)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.GetSingleHeadById;
            path = path.Replace("{id}", Uri.EscapeDataString(id ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).Result;
            
            if (result.IsSuccessStatusCode)
            {
                var response = result.Content.ReadFromJsonAsync<TransactionHeadListEntity>().Result;
                return response ?? new TransactionHeadListEntity();
            }
            return null;
        }

        /// <summary>
        /// Looks up a UPI payment head by receipt number. A null receipt returns null before any
        /// request. Null is also returned for status 204, for any failed status, for an empty or
        /// whitespace body, and for the literal body null. Otherwise the body is parsed with
        /// case-insensitive property names, so keys that differ from property names only in letter
        /// case still bind.
        /// </summary>
        public TransactionHeadListEntity ListHeadPaymentByUPI(string receiptNumber)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            if (receiptNumber is null)
            {
                return null;
            }
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadPaymentByUPI;
            path = path.Replace("{receiptNumber}", Uri.EscapeDataString(receiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            // GetAwaiter().GetResult() blocks like Result but rethrows the original exception
            // rather than wrapping it in an AggregateException.
            var result = this._httpClient.GetAsync(path).GetAwaiter().GetResult();

            if (result == null || result.StatusCode == System.Net.HttpStatusCode.NoContent)
                return null;

            if (!result.IsSuccessStatusCode)
                return null;

            var json = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            if (string.IsNullOrWhiteSpace(json) || json == "null")
                return null;

            var response = System.Text.Json.JsonSerializer.Deserialize<TransactionHeadListEntity>(json, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

            return response ?? new TransactionHeadListEntity();
        }

        /// <summary>
        /// Lists the heads that have an e-way bill for the selected company.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadWithEWayBill()
        {
            string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadWithEWayBill;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;

            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Posts sort settings to an endpoint written here rather than taken from the config
        /// reader, and returns the heads; failure gives an empty list.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadDebitOrCredit(PagingControlProject.SortData sortData)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + "Transaction/ListHeadDebitOrCreditByDate";
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var sortApi = CommonBusniess.ConvertToSortDataAPI(sortData);

            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
                return new List<TransactionHeadListEntity>();
            var response = result.Content.ReadFromJsonAsync<List<TransactionHeadListEntity>>().Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists the heads without a Guid for the selected company.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadWithoutGuid()
        {
            string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadWithoutGuid;
            path = path.Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;

            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Reads one head by type and reference receipt, with the type filled in as its integer
        /// text. A success whose body is empty, whitespace or the literal null returns null; any
        /// other body is parsed case-insensitively. A failed status returns a new empty entity, not
        /// null, which is the reverse of ListHeadPaymentByUPI.
        /// </summary>
        public TransactionHeadListEntity ListHeadByTypeAndRef(CommonLib.TransactionType transactionType, string ReferenceReceiptNumber)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByTypeAndRef;
            path = path.Replace("{transactionType}", Uri.EscapeDataString(System.Convert.ToString((int)transactionType)))
                       .Replace("{referenceReceiptNumber}", Uri.EscapeDataString(ReferenceReceiptNumber ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetAsync(path).GetAwaiter().GetResult();
            if (result.IsSuccessStatusCode)
            {
                var jsonString = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (string.IsNullOrWhiteSpace(jsonString) || jsonString == "null")
                {
                    return null;
                }

                // Deserialize JSON
                return System.Text.Json.JsonSerializer.Deserialize<TransactionHeadListEntity>(jsonString, new System.Text.Json.JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            }
            return new TransactionHeadListEntity();
        }

        /// <summary>
        /// Lists a partner's heads of one type together with a reference type. The account type and
        /// both transaction types fill their tokens as integer text, so an enum value 2 is sent as
        /// 2.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByPartnerId(string partnerId, AccountType accountType, CommonLib.TransactionType transactionType, CommonLib.TransactionType referenceTransactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByPartnerIdWithRefTransaction;
            path = path.Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                       .Replace("{accountType}", Uri.EscapeDataString(((int)accountType).ToString()))
                       .Replace("{transactionType}", Uri.EscapeDataString(((int)transactionType).ToString()))
                       .Replace("{referenceTransactionType}", Uri.EscapeDataString(((int)referenceTransactionType).ToString()))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Uses the same four filters as ListHeadByPartnerId, sent to the endpoint for opposite
        /// payments.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByPaymentOpp(string partnerId, AccountType accountType, CommonLib.TransactionType transactionType, CommonLib.TransactionType referenceTransactionType)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByPaymentOpp;
            path = path.Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                       .Replace("{accountType}", Uri.EscapeDataString(((int)accountType).ToString()))
                       .Replace("{transactionType}", Uri.EscapeDataString(((int)transactionType).ToString()))
                       .Replace("{referenceTransactionType}", Uri.EscapeDataString(((int)referenceTransactionType).ToString()))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists a partner's heads by invoice type. getGSTBill is filled with bool.ToString, so it
        /// reads True or False with a capital first letter.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByInvoiceType(string partnerId, AccountType accountType, CommonLib.TransactionType refTransactionType, bool getGSTBill)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByInvoiceType;
            path = path.Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                       .Replace("{accountType}", Uri.EscapeDataString(((int)accountType).ToString()))
                       .Replace("{refTransactionType}", Uri.EscapeDataString(((int)refTransactionType).ToString()))
                       .Replace("{getGSTBill}", Uri.EscapeDataString(getGSTBill.ToString()))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Counterpart of ListHeadByInvoiceType that fills the opposite reference type; tokens are
        /// handled the same way.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByOppositeInvoiceType(string partnerId, AccountType accountType,
            CommonLib.TransactionType refOppositeTransactionType, bool getGSTBill)
        {
            string companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByOppositeInvoiceType;
            path = path.Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                       .Replace("{accountType}", System.Uri.EscapeDataString(((int)accountType).ToString()))
                       .Replace("{refOppositeTransactionType}", System.Uri.EscapeDataString(((int)refOppositeTransactionType).ToString()))
                       .Replace("{getGSTBill}", System.Uri.EscapeDataString(getGSTBill.ToString()))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));

            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Finds the heads that match a payment type, reference receipt and date, leaving out one
        /// payment transaction by Id. The date is formatted as yyyy-MM-ddTHH:mm:ss with no zone or
        /// fraction, so sub-second parts are dropped, and escaping turns each colon into %3A.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByPaymentDetails(PaymentType paymentType, string referenceReceiptNumber, DateTime date, string excludePaymentTransactionId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByPaymentDetails;
            path = path.Replace("{paymentType}", Uri.EscapeDataString(((int)paymentType).ToString()))
                       .Replace("{referenceReceiptNumber}", Uri.EscapeDataString(referenceReceiptNumber ?? string.Empty))
                       .Replace("{date}", Uri.EscapeDataString(date.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{excludePaymentTransactionId}", Uri.EscapeDataString(excludePaymentTransactionId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Awaited form of ListHeadByPaymentDetails, with the same address.
        /// </summary>
        public async Task<List<TransactionHeadListEntity>> ListHeadByPaymentDetailsAsync(PaymentType paymentType, string referenceReceiptNumber, DateTime date, string excludePaymentTransactionId)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByPaymentDetails;
            path = path.Replace("{paymentType}", Uri.EscapeDataString(((int)paymentType).ToString()))
                       .Replace("{referenceReceiptNumber}", Uri.EscapeDataString(referenceReceiptNumber ?? string.Empty))
                       .Replace("{date}", Uri.EscapeDataString(date.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{excludePaymentTransactionId}", Uri.EscapeDataString(excludePaymentTransactionId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = await this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path);
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists the heads between two dates, both formatted and escaped as in
        /// ListHeadByPaymentDetails.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByDateAndTransactionType(DateTime fromDate, DateTime toDate)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListHeadByDateAndTransactionType;
            path = path.Replace("{fromDate}", Uri.EscapeDataString(fromDate.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{toDate}", Uri.EscapeDataString(toDate.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Product search with remaining quantity by category, subcategory and search text. The
        /// sort data goes through the product converter, then gets the selected company and the
        /// per-company product setting from CommonInfo. The address from _apiPath doubles as the
        /// cache key, and a cached non-empty list is returned without a request. A failed status
        /// throws an Exception holding the status code and reply body; a success is cached and
        /// returned.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantity(string categoryId, string subCategoryId, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            var sortApi = CommonBusniess.ConvertToSortDataProductAPI((SortData)sortData);
            sortApi.CompanyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            sortApi.IsSeparateProductForEveryCompany = CommonInfo.IsSeparateProductsForEveryCompany;
            string path = this._apiPath.GetAPIPathForProductSearchWithCategory(startIndex, numberOfRecords, categoryId, subCategoryId, searchText, CommonInfo.SelectedCompanyId);

            // An empty cached list does not count as a hit, so an empty result is requested again
            // on the next call.
            if (CacheStorage.GetVal(this._memoryCache, path, out List<ProductBatchNumberListEntity>? products)
                is not null && products.Count > 0)
                return products;
            var result = this._httpClient.PostAsJsonAsync(path, sortApi).Result;
            if (!result.IsSuccessStatusCode)
            {
                var error = result.Content.ReadAsStringAsync().Result;
                throw new Exception($"API Error: {result.StatusCode} - {error}");
            }
            else
            {
                var response = result.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result;
                CacheStorage.AddInCache(this._memoryCache, path, response);
                return response ?? new List<ProductBatchNumberListEntity>();
            }

        }

        /// <summary>
        /// Lists transaction bodies; a null transactionId fills its token with an empty segment.
        /// </summary>
        public List<TransactionBodyListEntity> ListTransactionBodies(string transactionId = null)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.ListTransactionBodies;
            path = path.Replace("{transactionId}", Uri.EscapeDataString(transactionId ?? string.Empty))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var result = this._httpClient.GetFromJsonAsync<List<TransactionBodyListEntity>>(path).Result;
            return result ?? new List<TransactionBodyListEntity>();
        }

        public TransactionBodyEntity FirstBody(string headId)
        {
            return null;
        }

        /// <summary>
        /// The products the partner has in its transactions.
        /// </summary>
        public List<ProductListEntity> GetProductsByPartner(string partnerId)
        {
            // Both partner and company are escaped, and the company comes straight from CommonInfo
            // rather than from the common helper.
            string path = (_fileConfig.BaseUrlAPI + _config.GetProductsByPartner)
                .Replace("{partnerId}", Uri.EscapeDataString(partnerId ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(Common.CommonInfo.SelectedCompanyId ?? string.Empty));
            // A failed status throws from GetFromJsonAsync, and a null reply becomes an empty
            // list.
            return this._httpClient.GetFromJsonAsync<List<ProductListEntity>>(path).Result ?? new List<ProductListEntity>();
        }

        public List<TransactionBodyListEntity> ListInventoryByName(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            return null;
        }

        /// <summary>
        /// Searches vehicle numbers, with the text and company escaped into the query.
        /// </summary>
        public async Task<List<TransactionHeadListEntity>> ListVehicleNumbersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            string companyId = System.Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = $"{_fileConfig.BaseUrlAPI}{_config.ListVehicleNumberAsync}?searchText={Uri.EscapeDataString(searchText ?? string.Empty)}&companyId={Uri.EscapeDataString(companyId ?? string.Empty)}";

            var result = await this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path);
            return result ?? new List<TransactionHeadListEntity>();
        }

        /// <summary>
        /// Lists vehicle details between two dates, formatted as yyyy-MM-ddTHH:mm:ss and escaped
        /// into the template.
        /// </summary>
        public List<TransactionHeadListEntity> VehicleDetailsSearchByDateRange(DateTime fromDate, DateTime toDate)
        {
            var companyId = Convert.ToString(this._commonFunc.GetSelectedCompanyId());
            string path = _fileConfig.BaseUrlAPI + _config.VehicleDetailsSearchByDateRange;
            path = path.Replace("{fromDate}", Uri.EscapeDataString(fromDate.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{toDate}", Uri.EscapeDataString(toDate.ToString("yyyy-MM-ddTHH:mm:ss")))
                       .Replace("{companyId}", Uri.EscapeDataString(companyId ?? string.Empty));
            var response = this._httpClient.GetFromJsonAsync<List<TransactionHeadListEntity>>(path).Result;
            return response ?? new List<TransactionHeadListEntity>();
        }


        /// <summary>
        /// One static logger for the declaring type; the add paths use it to log new transactions.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Reply shape read by GetOpeningStock. Both properties are nullable, so a missing field
        /// reads as null.
        /// </summary>
        private class OpeningStockResponse
        {
            public string? ProductName { get; set; }
            public decimal? OpeningStock { get; set; }
        }

        /// <summary>
        /// Pairs a head with a map of decimal average prices keyed by string.
        /// </summary>
        public class RemoveTransactionWithAvgPrice
        {
            public TransactionHeadEntity? head { get; set; }
            public Dictionary<string, decimal>? averagePrices { get; set; }
        }
    }
}
