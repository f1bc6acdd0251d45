/*
 * Declares an empty model type that carries no data.
 */
namespace DRABETRO.Model
{
    public class SocialFeed
    {
    }
}
