/*
 * Shows the end-of-game panel with the final score and frees the cursor; PlayAgain reloads "Game"
 * and QuitGame exits the application.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PostGameMenu : MonoBehaviour
{
    public TMP_Text scoreText;
    public GameObject postGameMenu;

    public void PostGame(int points)
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        postGameMenu.SetActive(true);
        scoreText.text = "Your Score: " + points;
    }

    public void PlayAgain()
    {
        SceneManager.LoadScene("Game");
    }

    public void QuitGame()
    {
        Debug.Log("Quitting game...");
        Application.Quit();
    }
}
