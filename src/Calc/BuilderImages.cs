/*
 * Loads five images from the files named in Paths into one image list that every dialog shares,
 * once, when the class is first used.
 */
using Calc;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Calc
{
      public abstract class BuilderImages
       {
           #region List common to all dialogs
           public static ImageList List;
           #endregion

           #region Static methods
           static BuilderImages( )
           {
               List = new ImageList();
               // The order of the Add calls sets each image's index, and these indices match
               // ImageListIcons: ClosedFolder 0 through UDF 4.
               List.Images.Add(Image.FromFile(Paths.ClosedFolder));
               List.Images.Add(Image.FromFile(Paths.OpenFolder));
               List.Images.Add(Image.FromFile(Paths.Root));
               List.Images.Add(Image.FromFile(Paths.Leaf));
               List.Images.Add(Image.FromFile(Paths.UDF));
           }
           #endregion
       }
}
