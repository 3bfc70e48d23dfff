/*
 * Builds the lava floor material. InitShader fills a byte map with one SpriteIdxs value per cell:
 * main tiles inside, a frame of corner and edge tiles, and NoSprite over the cells that the room's
 * MinRect covers. The map is loaded into an Alpha8 texture and passed to the Custom/RoomLava
 * shader, together with the sheet size, the world position and each sprite's offset in the sheet.
 * Init finds the renderer and parent Room and builds once, Update rebuilds every UpdateTime
 * seconds, and AfterInstantiateUpdate initializes again.
 */
using System;
using UnityEngine;

public class LavaFloor : MonoBehaviour, IUpdateAfterInstantiate
{
    /// <summary>
    /// Values 0–14 are the bytes stored in the tile map and also the slots of _spritePositions;
    /// NoSprite is 0.
    /// </summary>
    private enum SpriteIdxs : int
    {
        NoSprite,
        Main1,
        Main2,
        UL,
        UR,
        DL,
        DR,
        U1,
        U2,
        D1,
        D2,
        L1,
        L2,
        R1,
        R2
    }
    [Header("Main Sprites")]
    public Sprite sMain1;

    public Sprite sMain2;

    [Header("9-sliced Frame")]
    public Sprite sUL;
    public Sprite sUR;
    public Sprite sDL;
    public Sprite sDR;
    public Sprite sU1;
    public Sprite sU2;
    public Sprite sD1;
    public Sprite sD2;
    public Sprite sL1;
    public Sprite sL2;
    public Sprite sR1;
    public Sprite sR2;

    [Header("Explosion")]
    public GameObject explosion;

    private SpriteRenderer sr;
    private int idxsLength;
    private const float UpdateTime = 0.25f;
    private float time;
    private int width;
    private int height;
    private Room room;
    private int ssu;
    private Material lavaMaterial;
    private Texture2D tileMapTex;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        sr = GetComponent<SpriteRenderer>();
        // Counts the enum names, 15, which sizes the sprite position array.
        idxsLength = Enum.GetNames(typeof(SpriteIdxs)).Length;
        room = GetComponentInParent<Room>();
        InitShader();
    }

    private void Update()
    {
        // time is reset to zero rather than reduced, so time past 0.25 s is dropped; each rebuild
        // creates a new material and texture.
        time += Time.deltaTime;
        if (time >= UpdateTime)
        {
            InitShader();
            time = 0;
        }
    }

    private void InitShader()
    {
        // Without a SpriteRenderer nothing is built. Otherwise ssu is the sprite's pixel width
        // over 100, so a 200-pixel sprite gives 2, and each tile spans ssu×ssu cells.
        if (sr == null)
            return;

        /* 0) Размер тайла спрайта */
        ssu = (int)(sr.sprite.rect.width / 100); // Sprite's suggested size in world units

        /* 1) Получаем размеры общей картинки */
        width = (int)sr.size.x * ssu;
        // With ssu 2 and a renderer size of 10×8, width and height become 20 and 16 cells.
        height = (int)sr.size.y * ssu;

        /* 2) Мировая позиция левого нижнего угла спрайта */
        Vector3 tr = transform.position;
        // Subtracting half the bounds from the centre gives the lower-left corner; narrowing to
        // Vector2 drops z.
        Vector2 SpriteWorldPos = tr - sr.bounds.size / 2;

        /* 3) Создание материала */
        if (lavaMaterial != null)
            Destroy(lavaMaterial);
        // The previous material is destroyed before this one replaces it, so repeated rebuilds
        // don't pile up materials.
        lavaMaterial = new Material(Shader.Find("Custom/RoomLava"));
        sr.sharedMaterial = lavaMaterial;

        /* 4) Создание основных тайлов */
        byte[] spNames = new byte[width * height];

        /* Делаем 100% заполнение твёрдыми тайлами */
        for (int w = 0; w < width; w += ssu)
            for (int h = 0; h < height; h += ssu)
                SetSprite(spNames, RandomHelper.Int(1, 2), w, h);

        /* Обрисовываем углы с учётом размеров пола */
        SetSprite(spNames, SpriteIdxs.DL, 0, 0);
        // Corners overwrite the fill in the four outer ssu blocks; the edge loops start and stop
        // one block in, so they leave the corners alone.
        SetSprite(spNames, SpriteIdxs.DR, width - ssu, 0);
        SetSprite(spNames, SpriteIdxs.UL, 0, height - ssu);
        SetSprite(spNames, SpriteIdxs.UR, width - ssu, height - ssu);

        /* Обрисовываем рамку с учётом размеров пола */
        for (int i = ssu; i < width - ssu; i += ssu)
            SetSprite(spNames, RandomHelper.Int(9, 10), i, 0);
        // This loop puts U1/U2 (7–8) on the top row; the loop before it puts D1/D2 (9–10) on y =
        // 0, and the next two put L1/L2 (11–12) at x = 0 and R1/R2 (13–14) in the right column.
        for (int i = ssu; i < width - ssu; i += ssu)
            SetSprite(spNames, RandomHelper.Int(7, 8), i, height - ssu);
        for (int i = ssu; i < height - ssu; i += ssu)
            SetSprite(spNames, RandomHelper.Int(11, 12), 0, i);
        for (int i = ssu; i < height - ssu; i += ssu)
            SetSprite(spNames, RandomHelper.Int(13, 14), width - ssu, i);

        /* 5) Обрисовываем пустоты */
        int rWidth = (int)room.MinRect.width;
        // The room's MinRect size is truncated to whole cells.
        int rHeight = (int)room.MinRect.height;
        Vector2 roomPos = room.transform.position;

        float blockLeftA = SpriteWorldPos.x;
        float blockBottomA = SpriteWorldPos.y - tr.z;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Example: sprite left at 0, room at x 2 and rWidth 5 give x − 2 in 0..3 for x =
                // 2..5; only those columns, with the matching rows, are cleared.
                int blockLeftPosInRooms = Mathf.RoundToInt(blockLeftA + x - roomPos.x);
                int blockBottomPosInRooms = Mathf.RoundToInt(blockBottomA + y - roomPos.y);
                // The upper bounds leave out rWidth − 1 and rHeight − 1, and each cleared cell
                // writes an ssu×ssu block that starts at that cell.
                if (blockLeftPosInRooms >= 0 && blockLeftPosInRooms < rWidth - 1
                    && blockBottomPosInRooms >= 0 && blockBottomPosInRooms < rHeight - 1)
                    SetSprite(spNames, SpriteIdxs.NoSprite, x, y);
            }
        }

        /* Текстуру пола ставим после обрисовывания границ спрайта и обрисовывания пустот */
        if (tileMapTex != null)
            Destroy(tileMapTex);
        // The old texture is destroyed first. Alpha8 holds one byte per pixel, so the width×height
        // bytes load directly, and Point filtering with Clamp makes the shader read exact indices
        // rather than blends.
        var tempt = new Texture2D(width, height, TextureFormat.Alpha8, false);
        tileMapTex = tempt;
        tempt.wrapMode = TextureWrapMode.Clamp;
        tempt.filterMode = FilterMode.Point;
        Texture2D tileMap = tempt;
        tileMap.LoadRawTextureData(spNames);
        tileMap.Apply();

        sr.sharedMaterial.SetVector("_tileIdxTexSize", new Vector2(width, height));

        Texture2D spriteSheet = sr.sprite.texture;
        sr.sharedMaterial.SetVector("_spriteTextureSize", new Vector2(spriteSheet.width, spriteSheet.height));

        sr.sharedMaterial.SetVector("_spriteWorldPos", SpriteWorldPos);
        sr.sharedMaterial.SetTexture("_FloorShapeTex", tileMap);

        /* Загрузка положений спрайтов по индексу */
        Vector4[] spPos = new Vector4[idxsLength];
        // spPos is indexed by the byte values stored in the map; each sprite's rect position, its
        // pixel offset in the sheet, is widened to Vector4.
        spPos[(int)SpriteIdxs.Main1] = sMain1.rect.position;
        spPos[(int)SpriteIdxs.Main2] = sMain2.rect.position;
        spPos[(int)SpriteIdxs.UL] = sUL.rect.position;
        spPos[(int)SpriteIdxs.UR] = sUR.rect.position;
        spPos[(int)SpriteIdxs.DL] = sDL.rect.position;
        spPos[(int)SpriteIdxs.DR] = sDR.rect.position;
        spPos[(int)SpriteIdxs.L1] = sL1.rect.position;
        spPos[(int)SpriteIdxs.L2] = sL2.rect.position;
        spPos[(int)SpriteIdxs.R1] = sR1.rect.position;
        spPos[(int)SpriteIdxs.R2] = sR2.rect.position;
        spPos[(int)SpriteIdxs.U1] = sU1.rect.position;
        spPos[(int)SpriteIdxs.U2] = sU2.rect.position;
        spPos[(int)SpriteIdxs.D1] = sD1.rect.position;
        spPos[(int)SpriteIdxs.D2] = sD2.rect.position;
        // Slot 0 gets the renderer's own sprite position.
        spPos[(int)SpriteIdxs.NoSprite] = sr.sprite.rect.position;
        sr.sharedMaterial.SetVectorArray("_spritePositions", spPos);
    }

    /* Добавляет спрайт картам тайлов */
    private void SetSprite(byte[] tileIdxs, int idx, int w, int h)
    {
        // Writes idx into the ssu×ssu block whose lower-left cell is (w, h) in the row-major map.
        // With width 20, ssu 2 and (4, 2), it fills indices 44, 45, 64 and 65.
        for(int i = 0; i < ssu; i++)
            for (int j = 0; j < ssu; j++)
                tileIdxs[(h + j) * width + w + i] = (byte)idx;
    }

    private void SetSprite(byte[] tileIdxs, SpriteIdxs idx, int w, int h)
    {
        SetSprite(tileIdxs, (int)idx, w, h);
    }

    public void AfterInstantiateUpdate(Room parentRoom)
    {
        room = parentRoom;
        // Init looks the Room up again from the parents and then rebuilds the material and
        // texture.
        Init(); // Повторная инициализация с новой комнатой
    }
}
