/*
 * One recorded method call on an item: caller, method, new status, block time, transaction and
 * parameters.
 */
using System;
using System.Collections.Generic;

namespace Welrodex.App.Model.Services.Records;

public record HistoryItem(string UpdatedBy, string MethodName, string ItemId, string NewStatus, DateTimeOffset BlockTimestamp, string TransactionId, IList<HistoryItemParameter> Parameters);
