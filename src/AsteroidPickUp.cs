/*
 * Shows a message in a text element and blanks it after displayDuration seconds.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class AsteroidPickUp : MonoBehaviour
{
    public TextMeshProUGUI messageText;
    public float displayDuration = 2f;
    private Coroutine clearCoroutine;

    public void ShowMessage(string message)
    {
        messageText.text = message;
        // Stopping the pending clear gives a new message its full display time instead of being
        // wiped early by the older timer.
        if (clearCoroutine != null)
        {
            StopCoroutine(clearCoroutine);
        }
        clearCoroutine = StartCoroutine(ClearAfterDelay());
    }

    private IEnumerator ClearAfterDelay()
    {
        yield return new WaitForSeconds(displayDuration);
        messageText.text = ""; // Clear the message
    }

}
