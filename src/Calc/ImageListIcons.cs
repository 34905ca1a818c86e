/*
 * Index of each image in BuilderImages.List, as set on tree nodes by XmlParser.SetIcon.
 */
namespace Calc
{
    public enum ImageListIcons
    {
        ClosedFolder =  0,
        OpenFolder   =  1,
        Root         =  2,
        Leaf         =  3,
        UDF          =  4
    }
}
