/*
 * Registers debug console commands that add items, money and intelligence to the player. The
 * static flag limits registration to once per session. Each command returns "failed" outside
 * gameplay, where GamePlayStateManager.Inst is null.
 */
using Console;
using UnityEngine;

namespace Console
{
    public class InvetoryCommands : MonoBehaviour
    {
        private static bool isInit = false;

        void Start()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            GConsole.AddCommand("add_item", "Add item from DataBase ", AddItem);
            GConsole.AddCommand("add_money", "Add money", AddMoney);
            GConsole.AddCommand("add_intelligence", "Add intelligence", AddIntelligence);
        }

        /// <summary>
        /// Takes comma-separated item ids without trimming them, so "a, b" looks up " b". Ids are
        /// handled in order, and the first unknown id stops the loop while earlier items stay
        /// added: "a,x" adds a, then returns the not-found text. Each id adds one item through
        /// ItemActionManager.
        /// </summary>
        private string AddItem(string param)
        {
            string result = "This item not find in data base.";
            var items = param.Split(',');
            foreach(var item in items)
            {
                Debug.Log(item);
                if (!DataBaseManager.IsKeyContains(item))
                {
                    return result;
                }
                if (GamePlayStateManager.Inst != null)
                {
                    ItemActionManager.TryAddItem(new InventorySystem.SlotItem(DataBaseManager.GetItem(item), 1));
                }
                else
                {
                    return "failed";
                }
            }
            return "successful";
        }

        /// <summary>
        /// Only digit strings pass IsNumber, so the amount is never negative; it is added to the
        /// player's money.
        /// </summary>
        private string AddMoney(string param)
        {
            string result = "Press number in command.";
            if (!IsNumber(param))
            {
                return result;
            }

            int number = int.Parse(param);
            
            if (GamePlayStateManager.Inst != null)
            {
                PlayerManager.instancePlayer.resources.Money += number;
            }
            else
            {
                return "failed";
            }


            return "successful";
        }

        /// <summary>
        /// Works like AddMoney but adds to intelligence.
        /// </summary>
        private string AddIntelligence(string param)
        {
            string result = "Press number in command.";
            if (!IsNumber(param))
            {
                return result;
            }

            int number = int.Parse(param);

            if (GamePlayStateManager.Inst != null)
            {
                PlayerManager.instancePlayer.resources.Intelligence += number;
            }
            else
            {
                return "failed";
            }

            return "successful";
        }


        public bool IsNumber(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (!char.IsDigit(c)) return false;
            return true;
        }
    }
}
