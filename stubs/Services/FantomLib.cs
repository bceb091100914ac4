// Stand-in for FantomLib's YesNoDialogController, the native Android yes/no dialog: the start answers it.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace FantomLib
{
    public class YesNoDialogController : MonoBehaviour
    {
        public string title;
        public string message;
        public UnityEvent onYes = new UnityEvent();

        /// <summary>The dialog on screen, or null.</summary>
        public static YesNoDialogController Shown { get; private set; }

        public void Show()
        {
            Console.WriteLine("[dialog] " + title + ": " + message + " (yes / no)");
            Shown = this;
        }

        public void Yes()
        {
            Close();
            onYes.Invoke();
        }

        /// <summary>"No" and the back key: the game wires no answer but yes, so both only close it.</summary>
        public void Close()
        {
            if (Shown == this)
            {
                Shown = null;
            }
        }
    }
}
