/*
 * Windows names numbered 0 (windows11) through 4 (windowsvista).
 */
namespace AlbeLix.Models;

enum OsEnum
{
    windows11,
    windows10,
    windows8,
    windows7,
    windowsvista
}
