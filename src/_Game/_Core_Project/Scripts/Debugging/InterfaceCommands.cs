/*
 * Registers debug console commands that toggle health bars, the mouse cursor and the cinema
 * effect, and that open the win screen. The static flag limits registration to once per session.
 * While debug mode is on, Update maps F5 to the health bar toggle and Insert to revealing the
 * whole minimap.
 */
using Console;
using UnityEngine;

namespace Console
{
    public class InterfaceCommands : MonoBehaviour
    {
        private static bool isInit = false;

        void Start()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            GConsole.AddCommand("i_health_bars", "Show or hide health bars on objects ", ToggleHealthBars);
            GConsole.AddCommand("show_cursor", "Show or hide mouse cursor", ToggleMouseCursor);
            GConsole.AddCommand("open_winscreen", "Show win screen", OpenWinScreen);
            GConsole.AddCommand("cinema_effect", "Toggle cinema effect state", ToggleCinemaEffect);
        }

        private string ToggleHealthBars(string param)
        {
            Config.debug.HealthBarsOn = !Config.debug.HealthBarsOn;
            return "Status show healtch bars: " + Config.debug.HealthBarsOn;
        }

        /// <summary>
        /// The cursor view follows the new Cursor.visible value; when UICursorView.Instance is
        /// absent, only the system cursor changes.
        /// </summary>
        private string ToggleMouseCursor(string param)
        {
            Cursor.visible = !Cursor.visible;
            UICursorView.Instance?.SetActive(Cursor.visible);
            return "mouse cursor " + (Cursor.visible ? "Show" : "Hide");
        }

        private string OpenWinScreen(string param)
        {
            UIScreenManager.Instance.Show(UIScreenName.WinScreen);
            return "success";
        }

        private string ToggleCinemaEffect(string param)
        {
            UICinemaEffectController.Instance?.Toggle();
            return "success";
        }

        private void Update()
        {
            if (!Config.debug.debug)
            {
                return;
            }


            // Because the method returns after F5, Insert is not checked in the same frame.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                ToggleHealthBars(null);
                return;
            }

            if (Input.GetKeyDown(KeyCode.Insert))
            {
                MiniMap.Instance.ToggleShowAll(true);
            }
        }
    }

}
