using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Keeps a ring of screen-height background tiles under a scrolling camera, recycling the lowest
/// tile to the top. It also cross-fades to new backgrounds, slides the tournament side strips in
/// and out, and builds a static coop background.
/// </summary>
public class BackgroundManager : MonoSingleton<BackgroundManager> {
    private const float CHECK_TILE_RATE = 5f;
    private const float TOURNAMENT_BACKGROUND_WIDTH = 300f;

    public Camera mainCamera;
    public Transform backgroundTilePrefab;
    public float tileSize;
    public Transform backgroundContainer;
    public SpriteRenderer shadow;

    public BossObstacle bossObstacle;
    public BossObstacle Obstacle { get { return bossObstacle; } }

    public Transform tournamentBackgroundTilePrefab;
    public float tournamentBackgroundTileSize;
    public Transform tournamentBackgroundContainerLeft;
    public Transform tournamentBackgroundContainerRight;

    private SpriteRenderer[] backgroundTiles;
    private int currentIndex;
    private Sprite currentBackground;
    private float fadeDistance;
    private int currentTournamentBackgroundRightIndex;
    private int currentTournamentBackgroundLeftIndex;
    private Transform[] tournamentBackgroundTileTransformsRight;
    private Transform[] tournamentBackgroundTileTransformsLeft;
    private bool isShowingTournamentBackground;
    private float screenLeft, screenRight;

    [Header("Coop")]
    public Sprite coopBackgroundSprite;
    public ObjectLayer coopCameraLayer;
    public Transform coopBackgroundContainer;
    private SpriteRenderer[] coopBackgroundTiles;

    // =====================================
    // SET UP
    // =====================================
    protected override void init () {
        base.init();
	}
	
	// Use this for initialization
	void Start () {
    }

    private void GameManagerGameResumedHandler() {
        CheckTiles();
        // Catches up once immediately, then repeats every CHECK_TILE_RATE seconds.
        InvokeRepeating("CheckTiles", CHECK_TILE_RATE, CHECK_TILE_RATE);
    }

    private void GameManagerGamePausedHandler() {
        CancelInvoke("CheckTiles");
    }
    
    public void StartGame() {
        // The first check runs only after CHECK_TILE_RATE seconds.
        InvokeRepeating("CheckTiles", CHECK_TILE_RATE, CHECK_TILE_RATE);
        shadow.FitToCamera(mainCamera, RendererExtensions.CameraFitMode.StretchBoth);

        // =====================================
        // SET UP CONTAINER POSITIONS
        // =====================================
        var topLeft = mainCamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        var bottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        screenLeft = bottomLeft.x;
        screenRight = topLeft.x;
        tournamentBackgroundContainerLeft.SetPositionX(screenLeft);
        tournamentBackgroundContainerRight.SetPositionX(screenRight);
        tournamentBackgroundContainerLeft.DOLocalMoveX(screenLeft, 0.5f);
        tournamentBackgroundContainerRight.DOLocalMoveX(screenRight, 0.5f);
    }


    // =====================================
    // BACKGROUND
    // =====================================
    public void CheckTiles() {
        var bottomLeft = mainCamera.transform.position.y - mainCamera.orthographicSize;

        // =====================================
        // MAIN TILES
        // =====================================
        while (backgroundTiles != null) {
            // currentIndex always points at the lowest tile in the ring. It only grows, so the
            // modulo maps it back into the array.
            var index = currentIndex % backgroundTiles.Length;
            var tile = backgroundTiles[index];
            // A tile is recycled only once its top edge has passed below the bottom of the view.
            // The loop keeps going, so several tiles can move in one call if the camera travelled
            // far between checks.
            if (tile.transform.position.y + tileSize / 2f < bottomLeft) {
                // Moving it up by the whole pool height puts it just above the top-most tile. With
                // 5 tiles of 4, a tile at -8 goes to 12.
                tile.transform.SetLocalPositionY(tile.transform.localPosition.y + tileSize * backgroundTiles.Length);
                // Recycled tiles take the current background with no fade, because they enter
                // above the screen.
                tile.sprite = currentBackground;
                tile.material.SetTexture("_NextTex", currentBackground.texture);
                currentIndex++;
            } else {
                break;
            }
        }

        // =====================================
        // TOURNAMENT TILES
        // =====================================
        if (isShowingTournamentBackground) {
            // RIGHT SIDE
            while (tournamentBackgroundTileTransformsRight != null) {
                var index = currentTournamentBackgroundRightIndex % tournamentBackgroundTileTransformsRight.Length;
                var tile = tournamentBackgroundTileTransformsRight[index];
                if (tile.position.y + tournamentBackgroundTileSize / 2f < bottomLeft) {
                    tile.transform.SetLocalPositionY(tile.transform.localPosition.y + tournamentBackgroundTileSize * tournamentBackgroundTileTransformsRight.Length);
                    currentTournamentBackgroundRightIndex++;
                } else {
                    break;
                }
            }

            // LEFT SIDE
            while (tournamentBackgroundTileTransformsLeft != null) {
                var index = currentTournamentBackgroundLeftIndex % tournamentBackgroundTileTransformsLeft.Length;
                var tile = tournamentBackgroundTileTransformsLeft[index];
                if (tile.position.y + tournamentBackgroundTileSize / 2f < bottomLeft) {
                    tile.transform.SetLocalPositionY(tile.transform.localPosition.y + tournamentBackgroundTileSize * tournamentBackgroundTileTransformsLeft.Length);
                    currentTournamentBackgroundLeftIndex++;
                } else {
                    break;
                }
            }
        }
    }

    public IEnumerator LoadAsyncCoroutine(Sprite background) {
        // =====================================
        // INSTANTIATE
        // =====================================
        if (backgroundTiles == null) {
            // INSTANTIATE NEW
            var screenHeight = mainCamera.orthographicSize * 2;
            // The pool covers the screen plus spare tiles so that one always reaches above the top
            // edge. Example: orthographicSize 5 gives height 10; with tileSize 4 that is
            // floor(2.5) + 3 = 5 tiles.
            backgroundTiles = new SpriteRenderer[Mathf.FloorToInt(screenHeight / tileSize) + 3];

            // POSITION TILES
            var startingY = -((Mathf.CeilToInt(backgroundTiles.Length / 2f) - 1) * tileSize);
            for (var i = 0; i < backgroundTiles.Length; i ++) {
                // SET UP TILE
                var newTile = Instantiate(backgroundTilePrefab);
                newTile.SetParent(backgroundContainer);

                // POSITION ON Y
                var y = startingY + i * tileSize;
                newTile.localPosition = new Vector3(0f, y, 0f);
                backgroundTiles[i] = newTile.GetComponent<SpriteRenderer>();
                backgroundTiles[i].sprite = background;
                backgroundTiles[i].material.SetTexture("_NextTex", background.texture);

                // Spreads instantiation over frames, one tile per frame.
                yield return null;
            }
            currentIndex = 0;
            // Read once from the first tile; every tile comes from the same prefab.
            fadeDistance = backgroundTiles[0].material.GetFloat("_Distance");
            currentBackground = background;
        } else {
            // UPDATE EXISTING
            LoadBackground(background);
        }

        if (tournamentBackgroundTileTransformsRight == null) {
            float screenHeight = mainCamera.orthographicSize * 2;
            tournamentBackgroundTileTransformsRight = new Transform[Mathf.FloorToInt(screenHeight / tournamentBackgroundTileSize) + 3];
            tournamentBackgroundTileTransformsLeft = new Transform[Mathf.FloorToInt(screenHeight / tournamentBackgroundTileSize) + 3];

            // POSITION TILES
            var startingY = -((Mathf.CeilToInt(tournamentBackgroundTileTransformsRight.Length / 2f) - 1) * tournamentBackgroundTileSize);
            // Shifts the right strip by 25–75% of a tile so the two strips do not line up.
            var rightOffset = UnityEngine.Random.Range(tournamentBackgroundTileSize * 0.25f, tournamentBackgroundTileSize * 0.75f);
            for (var i = 0; i < tournamentBackgroundTileTransformsRight.Length; i++) {
                // SET UP TILE
                var newTile = Instantiate(tournamentBackgroundTilePrefab);
                newTile.SetParent(tournamentBackgroundContainerRight);

                // POSITION ON Y
                var y = startingY + rightOffset + i * tournamentBackgroundTileSize;
                newTile.localPosition = new Vector3(0f, y, 0f);
                newTile.localScale = Vector2.one;
                tournamentBackgroundTileTransformsRight[i] = newTile;
                // Yields once per left/right pair.
                yield return null;

                // SET UP TILE
                newTile = Instantiate(tournamentBackgroundTilePrefab);
                newTile.SetParent(tournamentBackgroundContainerLeft);

                // POSITION ON Y
                y = startingY + i * tournamentBackgroundTileSize;
                newTile.localPosition = new Vector3(0f, y, 0f);
                newTile.localScale = Vector2.one;
                tournamentBackgroundTileTransformsLeft[i] = newTile;
            }
            currentTournamentBackgroundRightIndex = 0;
            currentTournamentBackgroundLeftIndex = 0;
        }

        // force tournament elements to hide
        isShowingTournamentBackground = true;
        HideTournamentBackground();

        // LOAD COOP
        yield return StartCoroutine(LoadCoopBackgroundAsync());
    }

    // =====================================
    // CHANGE TILES
    // =====================================
    public void LoadBackground(Sprite background) {
        if (backgroundTiles == null) {
            // INSTANTIATE NEW
            var screenHeight = mainCamera.orthographicSize * 2;
            backgroundTiles = new SpriteRenderer[Mathf.FloorToInt(screenHeight / tileSize) + 3];

            // POSITION TILES
            var startingY = -((Mathf.CeilToInt(backgroundTiles.Length / 2f) - 1) * tileSize);
            for (var i = 0; i < backgroundTiles.Length; i ++) {
                // SET UP TILE
                var newTile = Instantiate(backgroundTilePrefab);
                newTile.SetParent(backgroundContainer);

                // POSITION ON Y
                var y = startingY + i * tileSize;
                newTile.localPosition = new Vector3(0f, y, 0f);
                backgroundTiles[i] = newTile.GetComponent<SpriteRenderer>();
                backgroundTiles[i].sprite = background;
                backgroundTiles[i].material.SetTexture("_NextTex", background.texture);
            }
            currentIndex = 0;
            fadeDistance = backgroundTiles[0].material.GetFloat("_Distance");
        } else {
            // UPDATE EXISTING
            CheckTiles();

            // ONLY CHANGE TOP-MOST TWO TILES
            var topLeft = mainCamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
            var top = topLeft.y;

            var index = currentIndex % backgroundTiles.Length;

            // FIND TILE TO CHANGE
            while (backgroundTiles[index].bounds.max.y <= top) {
                index = (index + 1) % backgroundTiles.Length;
            }

            // CHANGE TILE
            var y = backgroundTiles[index].bounds.min.y;
            // This is the fraction of that tile lying below the screen top. Example: min.y 10, top
            // 12 and tileSize 4 give 0.5.
            var start = (top - y) / tileSize;
            // If the fade band would run past this tile's top edge, the fade starts here and the
            // next tile continues it with start - 1. Example: start 0.8 and _Distance 0.3 give 0.2
            // < 0.3, so the next tile gets -0.2.
            if (1 - start < fadeDistance) {
                backgroundTiles[index].material.SetTexture("_NextTex", background.texture);
                backgroundTiles[index].material.SetFloat("_Start", start);
                index = (index + 1) % backgroundTiles.Length;
                start--;
            }
            backgroundTiles[index].material.SetTexture("_NextTex", background.texture);
            backgroundTiles[index].material.SetFloat("_Start", start);

            // CHANGE ALL BELOW IT
            var count = backgroundTiles.Length - ((index + backgroundTiles.Length - currentIndex % backgroundTiles.Length) % backgroundTiles.Length + 1);
            for (var i = 0; i < count; i ++) {
                var newIndex = (index + i + 1) % backgroundTiles.Length;
                // Tiles above the screen are swapped outright, since they are not visible yet.
                backgroundTiles[newIndex].sprite = background;
                backgroundTiles[newIndex].material.SetTexture("_NextTex", background.texture);
            }
        }
        // Set last, so that later recycled tiles use the new background.
        currentBackground = background;
    }

    // =====================================
    // TOURNAMENT
    // =====================================
    public void ShowTournamentBackground() {
        if (!isShowingTournamentBackground) {
            isShowingTournamentBackground = true;
            // CheckTiles skips the strips while they are hidden, so they catch up before they
            // become visible again.
            CheckTiles();
            tournamentBackgroundContainerLeft.gameObject.SetActive(true);
            tournamentBackgroundContainerRight.gameObject.SetActive(true);
            tournamentBackgroundContainerLeft.DOLocalMoveX(screenLeft, 0.5f);
            tournamentBackgroundContainerRight.DOLocalMoveX(screenRight, 0.5f);
        }
    }

    public void HideTournamentBackground() {
        if (isShowingTournamentBackground) {
            isShowingTournamentBackground = false;

            // Slides the strip out past the screen edge and only deactivates it once the tween
            // ends.
            tournamentBackgroundContainerLeft.DOLocalMoveX(screenLeft - TOURNAMENT_BACKGROUND_WIDTH, 0.5f).OnComplete(() => {
                tournamentBackgroundContainerLeft.gameObject.SetActive(false);
            });

            tournamentBackgroundContainerRight.DOLocalMoveX(screenRight + TOURNAMENT_BACKGROUND_WIDTH, 0.5f).OnComplete(() => {
                tournamentBackgroundContainerRight.gameObject.SetActive(false);
            });
        }
    }

    // =====================================
    // PRESTIGE RESET
    // =====================================
    public void PrestigeReset() {
        // DESTROY EXISTING TILES
        foreach (var tile in backgroundTiles) {
            Destroy(tile.gameObject);
        }
        // Clearing the array makes the next load rebuild the pool.
        backgroundTiles = null;
        currentBackground = null;
    }

    // =====================================
    // COOP
    // =====================================
    public IEnumerator LoadCoopBackgroundAsync() {
        // =====================================
        // INSTANTIATE
        // =====================================
        if (coopBackgroundTiles == null) {
            var screenHeight = mainCamera.orthographicSize * 2;
            // The coop tiles never scroll, so one extra tile is enough.
            coopBackgroundTiles = new SpriteRenderer[Mathf.FloorToInt(screenHeight / tileSize) + 1];

            // POSITION TILES
            var startingY = -(tileSize * coopBackgroundTiles.Length / 2f - tileSize / 2f);
            for (var i = 0; i < coopBackgroundTiles.Length; i++) {
                // SET UP TILE
                var newTile = Instantiate(backgroundTilePrefab);
                newTile.SetParent(coopBackgroundContainer);

                // POSITION ON Y
                var y = startingY + i * tileSize;
                newTile.localPosition = new Vector3(0f, y, 0f);
                coopBackgroundTiles[i] = newTile.GetComponent<SpriteRenderer>();
                coopBackgroundTiles[i].sprite = coopBackgroundSprite;
                coopBackgroundTiles[i].material.SetTexture("_NextTex", coopBackgroundSprite.texture);
                // Puts the tiles on the coop camera's layer.
                newTile.gameObject.layer = (int)coopCameraLayer;

                yield return null;
            }
        }
    }
}
