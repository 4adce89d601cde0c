/*
 * Delegate for asynchronously confirming a database-only removal, answering true or false for the
 * given confirmation.
 */
namespace AlvaFen.Core.Media;

public delegate Task<bool> ConfirmDatabaseOnlyRemoval(
    DatabaseOnlyRemovalConfirmation confirmation,
    CancellationToken cancellationToken);
