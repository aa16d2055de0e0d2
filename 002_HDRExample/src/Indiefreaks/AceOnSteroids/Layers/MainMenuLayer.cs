/*
 * Main menu layer that builds the root, quick race, live and instructions menus plus a controls
 * screen, then registers each of them with the GUI manager. The constructor creates the objects
 * and loads the controls screen's back button and label. LoadContent must run afterwards to load
 * the menus, centre the controls image and add the screens. Only the root menu is left visible and
 * focused; the others are added hidden. Every load picks CManager1 or CManager2 by HDRGame.Use1.
 */
using GTAttack;
using GTAttack.Rendering;
using GTAttack.Core;
using GTAttack.GUI;
using Microsoft.Xna.Framework;
using Indiefreaks.AceOnSteroids.UI.Menus;
using HDRExample.UI.Menus;
using Microsoft.Xna.Framework.Content;
using HDRExample;

namespace Indiefreaks.AceOnSteroids.Layers
{
    public class MainMenuLayer : Layer
    {
        public RootMainMenu _rootMainMenu;
        public QuickRaceMenu _quickRaceMenu;
        public LiveMenu _livemenu;
        public InstructionsMenu _instructions;

        public Screen controlsscreen;
        Image controlsimage;
        private readonly Image BButton;
        private readonly Label BLabel;

        public MainMenuLayer (GameState gameState) : base(gameState)
        {
            _rootMainMenu = new RootMainMenu ();
            _quickRaceMenu = new QuickRaceMenu ();
            _livemenu = new LiveMenu();
            _instructions = new InstructionsMenu();

            controlsscreen = new Screen (true, false, null);
            controlsimage = new Image ("Images/Controls");
            controlsimage.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton = new Image ("Images/ButtonB");
            BButton.Scale = new Vector2 (0.6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;
                
            BLabel = new Label ("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // The label sits 7 pixels right of the button's right edge and 14 pixels below its
            // top: with X 105 and Y 580 it lands at 112 plus the button's Width, and at Y 594.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;
            controlsscreen.Add(BLabel);
            controlsscreen.Add(BButton);

        }

        ~MainMenuLayer ()
        {

        }

        public void LoadContent (IContentCatalogue catalogue, ContentManager manager)
        {
            _rootMainMenu.LoadContent (null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            Application.SunBurn.GetManager<IGuiManager> (true).AddScreen (_rootMainMenu);
            _rootMainMenu.SetFocus ();
            
            _quickRaceMenu.LoadContent (null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            _quickRaceMenu.IsVisible = false;
            Application.SunBurn.GetManager<IGuiManager> (true).AddScreen (_quickRaceMenu);

            _livemenu.LoadContent (null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            _livemenu.IsVisible = false;
            Application.SunBurn.GetManager<IGuiManager> (true).AddScreen (_livemenu);


            controlsscreen.Add(controlsimage);
            int x = Application.Graphics.PreferredBackBufferWidth / 2;
            int y = Application.Graphics.PreferredBackBufferHeight / 2;
           
            // Integer division centres the image on the back buffer, then Y shifts it 115 pixels
            // down; a 1280x720 buffer and a 400x300 image give X 440 and Y 360-150+115=325.
            controlsimage.X = x - controlsimage.Width/ 2;
            controlsimage.Y = y - controlsimage.Height/ 2  + 115;
            Application.SunBurn.GetManager<IGuiManager> (true).AddScreen (controlsscreen);
            // The screen stays registered with the GUI manager while hidden, so it only needs to
            // be made visible to show.
            controlsscreen.IsVisible = false;

            Application.SunBurn.GetManager<IGuiManager> (true).AddScreen (_instructions);
            _instructions.IsVisible = false;
        }

        public void UnloadContent (IContentCatalogue catalogue)
        {

        }
        
        
    }
}
