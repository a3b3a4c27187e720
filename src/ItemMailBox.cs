using UnityEngine;


/// <summary>
/// Special class for mailboxes
/// </summary>
public class ItemMailBox : MonoBehaviour
{
    
}
