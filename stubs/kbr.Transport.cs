/*
 * Stand-in for the maker's kbr.Transport library: only the kinds of interface a gate point talks
 * through (file system folders, AMQP, MQ and HTTP).
 */
namespace kbr.Transport
{
    public enum InterfaceType
    {
        FS,
        AMQP,
        MQ,
        HTTP
    }
}
