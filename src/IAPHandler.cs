using UnityEngine;

/// <summary>
/// The store front on the gplayIAP / amazonIAP prefabs that LoadIAPObject creates.
/// </summary>
public class IAPHandler : MonoBehaviour
{
}
