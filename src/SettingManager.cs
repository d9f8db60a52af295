/*
 * Declares a singleton manager that has no members of its own.
 */
using UnityEngine;



public class SettingManager : Singleton<SettingManager>
{


}
