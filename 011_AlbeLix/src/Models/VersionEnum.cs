/*
 * Edition names numbered 0 (fullversion) through 3 (freeversion).
 */
namespace AlbeLix.Models;

enum VersionEnum
{
    fullversion,
    promoversion,
    testversion,
    freeversion
}
