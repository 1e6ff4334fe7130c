/*
 * Holds interface names as string constants. Each value equals its identifier through nameof, so
 * ERC20 holds "ERC20". Renaming a constant therefore changes the stored string, and any value
 * already saved elsewhere under the old name would no longer match. The constants are compile-time
 * strings usable in switch cases and attributes.
 */
namespace Welrodex.App.Model.Services
{
    public static class WorkflowInterfaceConstants
    {
        public const string ERC721 = nameof(ERC721);

        public const string ERC20Detailed = nameof(ERC20Detailed);

        public const string ERC20 = nameof(ERC20);

        public const string ERC721Enumerable = nameof(ERC721Enumerable);

        public const string ERC404 = nameof(ERC404);

        public const string TokenDataURL = nameof(TokenDataURL);

        public const string ERC721Pausable = nameof(ERC721Pausable);

        public const string ReentrancyGuard = nameof(ReentrancyGuard);

        public const string OwnerPausable = nameof(OwnerPausable);

        public const string NEP171 = nameof(NEP171);

        public const string JavascriptSDK = nameof(JavascriptSDK);

        public const string Ownable = nameof(Ownable);

        public const string WorkflowBase = nameof(WorkflowBase);

        public const string NonTransferrableERC721 = nameof(NonTransferrableERC721);

        public const string AccessControl = nameof(AccessControl);

        public const string Initializable = nameof(Initializable);
    }
}
