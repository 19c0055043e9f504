/*
 * Seven internal handler kinds numbered from 1, so EMPTY is 1 and GENERAL is 7.
 */
namespace CALTAVIA.Event
{
    internal enum HandlerType
    {
        EMPTY = 1,
        ARG_1,
        ARG_2,
        ARG_3,
        ARG_4,
        ARG_5,
        GENERAL,
    }
}
