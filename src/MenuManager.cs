/*
 * Toggles a pause menu with Escape, tracked by isPaused: Pause shows pauseMenuUI, stops game time
 * with a timeScale of 0 and frees the cursor, and Resume reverses each step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class MenuManager : MonoBehaviour
{
    private bool gamePaused = false;

    [Header("Pause Menu")]
    public GameObject pauseMenu;
    public GameObject pauseMenuUI;
    private bool isPaused;

    // Update is called once per frame
    private void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused)
                Resume();
            else
                Pause();
        }
    }

    public void Resume()
    {

        pauseMenuUI.SetActive(false);
        Time.timeScale = 1f;
        isPaused = false;

        // Re-lock camera when game resumed
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Pause()
    {
        pauseMenuUI.SetActive(true);
        Time.timeScale = 0f;
        isPaused = true;

        // Unlock camera when paused
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void LoadMainMenu()
    {
        // timeScale is global and survives scene loads, so it is reset first, or the main menu
        // would start frozen when left from pause.
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    public void QuitGame()
    {
        Debug.Log("Quitting game...");
        Application.Quit();
    }
}
