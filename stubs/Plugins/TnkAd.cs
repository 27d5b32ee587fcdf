// Stand-in for the Tnk ad plug-in (TnkAd.Plugin): shows no ads and logs each call.
using UnityEngine;

namespace TnkAd
{
    public class Plugin
    {
        static Plugin inst;
        public static Plugin Instance { get { if (inst == null) inst = new Plugin(); return inst; } }

        static void Log(string call)
        {
            Debug.Log("TnkAd " + call);
        }

        public void initInstance() { Log("initInstance"); }
        public void setUserName(string userName) { Log("setUserName " + userName); }
        public void showVideoCloseButton(bool show) { Log("showVideoCloseButton " + show); }
        public void popupAdList(string title, string handler) { Log("popupAdList " + title); }
        public void prepareVideoAdOnce(string placement, string handler) { Log("prepareVideoAdOnce " + placement); }
        public void prepareInterstitialAdForCPC() { Log("prepareInterstitialAdForCPC"); }
        public void showInterstitialAd() { Log("showInterstitialAd"); }
    }
}
