/*
 * Immutable name and value pair for one history item parameter.
 */
namespace Welrodex.App.Model.Services.Records;

public record HistoryItemParameter(string Name, string Value);
