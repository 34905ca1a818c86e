/*
 * Builds the application's Windows Forms menu bars and hands them out through a static cache.
 * Menus.GetPrimaryMenu and GetSecondaryMenu each construct a Menu1 or Menu2 on their first call,
 * take its finished MainMenu and keep it in a static field for later calls. Menu1 and Menu2 do all
 * their work in the constructor: they store the Parent, create an empty MainMenu and run their
 * Build methods. Each Build method adds one top-level item and fills it with items whose labels
 * come from Strings.Get and whose Click handlers are methods on that Parent. The only shared state
 * is the two cached fields, plus each builder's parent and root.
 */
namespace Calc
{
    using System;
    using System.Windows.Forms;

    #region MENUS
    /// <summary>
    /// Each menu is built once and cached; later calls return the same MainMenu whatever parent is
    /// passed.
    /// </summary>
    public abstract class Menus
    {
        /// <summary>
        /// Null until the first GetPrimaryMenu call completes; if building throws, the field stays
        /// null and the next call tries again.
        /// </summary>
        static MainMenu primary;
        /// <summary>
        /// Follows the same caching rule as primary, but for the Menu2 result; the two caches are
        /// independent, so one of each can exist at once.
        /// </summary>
        static MainMenu secondary;

        /// <summary>
        /// Full menu bar with file, edit, options, command, window and help.
        /// </summary>
        static public MainMenu GetPrimaryMenu(Parent parent)
        {
            // The parent argument is used only on this first pass; after GetMenu hands over the
            // MainMenu, the Menu1 builder itself is no longer referenced.
            if (primary == null)
            {
                Menu1 menu = new Menu1(parent);
                primary = menu.GetMenu();
            }
            return primary;
        }

        /// <summary>
        /// Reduced menu with only file and help, whose handlers all point at the parent given on
        /// the first call.
        /// </summary>
        static public MainMenu GetSecondaryMenu(Parent parent)
        {
            if (secondary == null)
            {
                Menu2 menu = new Menu2(parent);
                secondary = menu.GetMenu();
            }
            return secondary;
        }
    }
    #endregion
    
    #region MENU1
    public class Menu1
    {
        /// <summary>
        /// Target of every Click handler bound in the Build methods; it must be set before
        /// BuildMenu runs, since each Build method reads it.
        /// </summary>
        private Parent parent;
        /// <summary>
        /// Each builder creates its own root, and GetMenu returns that same instance every time, so
        /// two Menu1 objects give two separate menu bars.
        /// </summary>
        private MainMenu root;

        public Menu1(Parent parent)
        {
            this.parent = parent;
            root = new MainMenu();
            // Runs after parent and root are assigned, because each Build method binds handlers on
            // parent and appends to root.
            BuildMenu();
        }

        public MainMenu GetMenu()
        {
            return root;
        }

        #region Build menu
        /// <summary>
        /// Call order sets the left-to-right order of the top-level menus.
        /// </summary>
        private void BuildMenu()
		{
            BuildFile();
            BuildEdit();
            BuildOptions();
            BuildCommand();
            BuildWindow();
            BuildHelp();
        }

		private void BuildFile()
		{
			// The top-level entry carries only a label; its submenu gets nine commands and two
			// separators, 11 items in all.
			MenuItem main	= new MenuItem(Strings.Get("menu.file"));
			root.MenuItems.Add(main);
			// Handlers are bound to the parent directly, so each menu stays tied to the parent it
			// was built for.
			MenuItem item1	= new MenuItem(Strings.Get("menu.file.new"),      new EventHandler(parent.menuNew_Click),      Shortcut.CtrlN);
			MenuItem item2	= new MenuItem(Strings.Get("menu.file.open"),     new EventHandler(parent.menuOpen_Click),     Shortcut.CtrlO);
			MenuItem item3	= new MenuItem(Strings.Get("menu.file.close"),    new EventHandler(parent.menuClose_Click),    Shortcut.None);
			MenuItem item4	= new MenuItem(Strings.Get("menu.file.closeall"), new EventHandler(parent.menuCloseAll_Click), Shortcut.None);
			MenuItem item5	= new MenuItem(Strings.Get("menu.file.save"),     new EventHandler(parent.menuSave_Click),     Shortcut.CtrlS);
			MenuItem item6	= new MenuItem(Strings.Get("menu.file.saveall"),  new EventHandler(parent.menuSaveAll_Click),  Shortcut.None);
			MenuItem item7	= new MenuItem(Strings.Get("menu.file.saveas"),   new EventHandler(parent.menuSaveAs_Click),   Shortcut.None);
			MenuItem item8	= new MenuItem(Strings.Get("menu.file.hide"),     new EventHandler(parent.menuHide_Click),     Shortcut.CtrlDel);
			MenuItem item9	= new MenuItem(Strings.Get("menu.file.exit"),     new EventHandler(parent.menuExit_Click),     Shortcut.None);
			// Items labelled "-" show as separators between groups.
			main.MenuItems.AddRange(new MenuItem[] {item1, item2, item3, item4, 
                                                       new MenuItem("-"), item5, item6, item7, 
                                                       new MenuItem("-"), item8, item9});
		}
                
		private void BuildEdit()
		{
			// Undo and redo, then the clipboard commands, then select all, with two separators
			// between the groups: 8 items in total.
			MenuItem main	= new MenuItem(Strings.Get("menu.edit"));
			root.MenuItems.Add(main);
			MenuItem item1	= new MenuItem(Strings.Get("menu.edit.undo"),        new EventHandler(parent.menuUndo_Click),        Shortcut.CtrlZ);
			MenuItem item2	= new MenuItem(Strings.Get("menu.edit.redo"),        new EventHandler(parent.menuRedo_Click),        Shortcut.CtrlY);
			MenuItem item3	= new MenuItem(Strings.Get("menu.edit.cut"),         new EventHandler(parent.menuCut_Click),         Shortcut.CtrlX);
			MenuItem item4	= new MenuItem(Strings.Get("menu.edit.copy"),        new EventHandler(parent.menuCopy_Click),        Shortcut.CtrlC);
			MenuItem item5	= new MenuItem(Strings.Get("menu.edit.paste"),       new EventHandler(parent.menuPaste_Click),       Shortcut.CtrlV);
			MenuItem item6	= new MenuItem(Strings.Get("menu.edit.selectall"),   new EventHandler(parent.menuSelectAll_Click),   Shortcut.CtrlA);
			main.MenuItems.AddRange(new MenuItem[]{item1, item2, new MenuItem("-"), item3, 
                                                      item4, item5, new MenuItem("-"), item6});
		}
		
		private void BuildOptions()
		{
			MenuItem main	= new MenuItem(Strings.Get("menu.options"));
			root.MenuItems.Add(main);
			MenuItem item1	= new MenuItem(Strings.Get("menu.options.options"),  new EventHandler(parent.menuOptions_Click),     Shortcut.None);
			MenuItem item2	= new MenuItem(Strings.Get("menu.options.save"),     new EventHandler(parent.menuSaveOptions_Click), Shortcut.None);
			main.MenuItems.AddRange(new MenuItem[] {item1, item2});
		}

		private void BuildCommand()
		{
			MenuItem main	= new MenuItem(Strings.Get("menu.command"));
			root.MenuItems.Add(main);
            // Shortcut.CtrlE and similar values register Ctrl+key accelerators on the item; items
            // given Shortcut.None have no accelerator.
            MenuItem item1	= new MenuItem(Strings.Get("menu.command.evaluate"), new EventHandler(parent.menuEvaluate_Click), Shortcut.CtrlE);
            MenuItem item2	= new MenuItem(Strings.Get("menu.command.explain"),  new EventHandler(parent.menuExplain_Click),  Shortcut.CtrlL);
            MenuItem item3	= new MenuItem(Strings.Get("menu.command.select"),   new EventHandler(parent.menuSelect_Click),   Shortcut.CtrlR);
            MenuItem item4	= new MenuItem(Strings.Get("menu.command.builder"),  new EventHandler(parent.menuBuilder_Click),  Shortcut.CtrlB);
            main.MenuItems.AddRange(new MenuItem[] {item1, item2, new MenuItem("-"), item3, item4});
		}

		private void BuildWindow()
		{
			MenuItem main	= new MenuItem(Strings.Get("menu.window"));
            // MdiList makes Windows Forms add the open child windows to this menu after its fixed
            // items.
            main.MdiList    = true;
			root.MenuItems.Add(main);
			// These four fixed items appear before the child-window entries that MdiList appends.
			MenuItem item1	= new MenuItem(Strings.Get("menu.window.arange.icons"),  new EventHandler(parent.menuArrangeIcons_Click),   Shortcut.None);
			MenuItem item2	= new MenuItem(Strings.Get("menu.window.cascade"),       new EventHandler(parent.menuCascade_Click),        Shortcut.None);
			MenuItem item3	= new MenuItem(Strings.Get("menu.window.tile.horizontal"),  new EventHandler(parent.menuTileHorizontal_Click), Shortcut.None);
			MenuItem item4	= new MenuItem(Strings.Get("menu.window.tile.vertical"),new EventHandler(parent.menuTileVertical_Click),   Shortcut.None);
			main.MenuItems.AddRange(new MenuItem[] {item1, item2, item3, item4});
		}

        private void BuildHelp()
        {
            MenuItem main	= new MenuItem(Strings.Get("menu.help"));
			root.MenuItems.Add(main);
            // Help holds a single About item; Menu2 builds an identical one bound to the same
            // handler name.
            MenuItem item1  = new MenuItem(Strings.Get("menu.help.about"), new EventHandler(parent.menuAbout_Click), Shortcut.None);
			main.MenuItems.AddRange(new MenuItem[] {item1});
        }
        #endregion
    }
    #endregion

    #region MENU2
    /// <summary>
    /// Smaller menu with only new, open, exit and about.
    /// </summary>
    public class Menu2
    {
        /// <summary>
        /// As in Menu1, parent supplies the handlers; Menu2 binds four of the same handler methods:
        /// new, open, exit and about.
        /// </summary>
        private Parent parent;
        private MainMenu root;
        
        public Menu2(Parent parent)
        {
            this.parent = parent;
            root = new MainMenu();
            BuildMenu();
        }
        
        public MainMenu GetMenu()
        {
            return root;
        }

        #region Build menu
        private void BuildMenu()
        {
            BuildFile();
            BuildHelp();
        }
        
        private void BuildFile()
		{
			MenuItem main	= new MenuItem(Strings.Get("menu.file"));
			root.MenuItems.Add(main);
			// Keys and shortcuts match Menu1's file items, so both bars show the same labels and
			// keep Ctrl+N and Ctrl+O for these commands.
			MenuItem item1	= new MenuItem(Strings.Get("menu.file.new"),      new EventHandler(parent.menuNew_Click),      Shortcut.CtrlN);
			MenuItem item2	= new MenuItem(Strings.Get("menu.file.open"),     new EventHandler(parent.menuOpen_Click),     Shortcut.CtrlO);
            MenuItem item3	= new MenuItem(Strings.Get("menu.file.exit"),     new EventHandler(parent.menuExit_Click),     Shortcut.None);
            // Unlike Menu1, no separators are added here, so the submenu holds exactly these three
            // items.
            main.MenuItems.AddRange(new MenuItem[] {item1, item2, item3});
		}

        private void BuildHelp()
        {
            MenuItem main	= new MenuItem(Strings.Get("menu.help"));
			root.MenuItems.Add(main);
            MenuItem item1  = new MenuItem(Strings.Get("menu.help.about"), new EventHandler(parent.menuAbout_Click), Shortcut.None);
			main.MenuItems.AddRange(new MenuItem[] {item1});
        }

        #endregion
    }
    #endregion
}
