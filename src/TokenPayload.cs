/*
 * Immutable record bundling access token, metainfo token and master user id.
 */
namespace Welrodex.App.Model
{
    public record TokenPayload(string accessToken, string metainfoToken, string masterUserId);
}
