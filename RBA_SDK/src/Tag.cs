/*
 * Holds a tag's integer id and EMV flag, which default to -1 and false.
 */
namespace RBA_SDK
{
    public class Tag
    {
        public int id;
        public bool emvTag;

        public Tag()
        {
            id = -1;
            emvTag = false;
        }
    }
}
