/*
 * Models one growing pet in the training garden. Each pet has a 3D model, a floating bar with a
 * happiness slider and a growth slider, and two harvest-hint sprites. It moves through the Seed,
 * Baby, Adult, Harvest and Dead stages by comparing the wall clock with stored tick deadlines.
 * SetPetInfo must fill the timing fields and table items before Create spawns the model and bar.
 * Update runs every frame: it hides the bar and hint after their countdowns, advances the stage,
 * drains happiness when the food deadline passes, and swaps the texture by mood. Each stage change
 * goes through ChangePetModel, which rebuilds the model and bar through Create.
 */
using System;

using UnityEngine;

using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using AlbeRex.Extensions;

public class Pet
{
    /// <summary>
    /// Mood bands chosen in Update from happiness_current: FullHappy at 90 or more, Happy from 70
    /// to below 90, Normal from 30 to below 70, Cry below 30. Only Adult and Harvest pets change
    /// their texture with the mood.
    /// </summary>
    public enum EmotionState
    {
        FullHappy = 1,
        Happy = 2,
        Normal = 3,
        Cry = 4
    }
    private PetProto.PetType _petType;

    public PetProto.PetType petType
    {
        get { return _petType; }
        set { _petType = value; }   
    }

    /// <summary>
    /// Seconds left before the bar hides. ShowBar resets this to 3, and Update subtracts
    /// Time.deltaTime each frame.
    /// </summary>
    private float CD_ShowBar_Time = 3f;
    private bool IsShowBar = false;

    /// <summary>
    /// DateTime ticks (100 ns units) of creation. Every progress ratio and remaining-time text is
    /// measured from this origin.
    /// </summary>
    private long createTimeTicks;
    /// <summary>
    /// Tick deadline of the Seed stage; SetPetInfo uses it as the starting matureValue_max.
    /// </summary>
    private long seedTimeTicks;

    /// <summary>
    /// Tick deadline of full growth. Baby ends at 30% of the span from creation to this point, and
    /// Adult ends at this point.
    /// </summary>
    private long bigTimeTicks;

    /// <summary>
    /// Update overwrites this with DateTime.Now.Ticks every frame, so it holds the current time
    /// that is compared against matureValue_max.
    /// </summary>
    private long matureValue;

    /// <summary>
    /// Tick deadline of the current stage. While it is zero, Update skips stage advancement.
    /// </summary>
    private long matureValue_max;

    private float happiness_max = 100;
    private float happiness_current = 50;

    /// <summary>
    /// Tick deadline after which Update drains happiness; after each drain it is moved 3 minutes
    /// past the current time.
    /// </summary>
    private long CD_Food_Time;
        
    private GameObject model;
    private Animator anim;

    private int touchId;
    private int uprootId;

    private int IdleStateHash;
    private int HarvestStateHash;

    public PetProto.PetColor petColor = PetProto.PetColor.Red;
    private int colorId = 1;

    private bool isPressed;

    /// <summary>
    /// Becomes true once SetUprooted has fired the uproot trigger.
    /// </summary>
    public bool PreRemoveAnim
    {
        get
        {
            return _preRemove;
        }
    }

    private bool _preRemove;
    private bool _Remove;

    /// <summary>
    /// Update sets this true once the harvest-state animation is past its halfway point after an
    /// uproot.
    /// </summary>
    public bool PreRemove
    {
        get
        {
            return _Remove;
        }
        set
        {
            _Remove = value;
        }
    }

    public bool RemoveImmediate;

    /// <summary>
    /// Destroys the model, the bar and the canHarvest sprite, then clears those references.
    /// canHarvest must be non-null, so this needs a pet built through CreatePetObj.
    /// </summary>
    public void Destory()
    {
        GameObject.Destroy(model);
        GameObject.Destroy(_bloodObj);
        GameObject.Destroy(canHarvest.gameObject);
        model = null;
        _bloodObj = null;
        canHarvest = null;
        GC.Collect();
    }
    
    private int id;
    public int Id
    {
        set
        {
            id = value;
        }
        get
        {
            return id;
        }
    }

    private string petName;

    public string PetName
    {
        get
        {
            return petName;
        }
    }

    /// <summary>
    /// Leaves the pet without a model, bar or timing data.
    /// </summary>
    public Pet()
    { 
        
    }

    /// <summary>
    /// Rebuilds a stored pet. LocalCreate stays false, so the proto's times are read as epoch
    /// values.
    /// </summary>
    public Pet(PetProto petData, Vector3 vec, Transform parent)
    {
        CreatePetObj(petData, vec, parent);
    }

    /// <summary>
    /// Registers a new Seed record with the current local ticks and the starting happiness, then
    /// builds it with LocalCreate true so those ticks are read as DateTime ticks. If no record
    /// comes back, no model is built.
    /// </summary>
    public Pet(int posId, Vector3 vec, Transform parent, TrainTable.Item trainItem, TrainTable.Item backgroundItem, TrainTable.Item containerItem)
    {
        createTimeTicks = System.DateTime.Now.Ticks;
        PetCollection petCollection = DataCollectionFactory.Instance.GetDataCollection<PetCollection>();
        PetProto petData = petCollection.SetPetInfo(posId, 
            createTimeTicks,
            PanelTrain.happiness_start,
            (PetProto.PetColor)trainItem.color,
            PetProto.PetType.Seed,
            trainItem,
            backgroundItem.id,
            containerItem.id);
        if (petData != null)
        {
            CreatePetObj(petData, vec, parent, true);
        }
    }

    /// <summary>
    /// Builds only a model and bar from a color id, without SetPetInfo, so the timing fields stay
    /// zero and _trainItem stays null.
    /// </summary>
    public Pet(int posId, Vector3 vec, Transform parent, int color = 1)
    {
        id = posId;
        colorId = color;
        Create(vec, parent);
    }

    /// <summary>
    /// Returns the item's drop1, or 0 when no train item is loaded.
    /// </summary>
    public int GetFeedDrop()
    {
        if (_trainItem == null)
        {
            return 0;
        }
        return _trainItem.drop1;
    }

    /// <summary>
    /// Returns the item's drop2, or 0 when no train item is loaded.
    /// </summary>
    public int GetHarvestDrop()
    {
        if (_trainItem == null)
        {
            return 0;
        }
        return _trainItem.drop2;
    }

    public TrainTable.Item GetPetItem()
    {
        return _trainItem;
    }

    public TrainTable.Item GetBackgroundItem()
    {
        return backgroundItem;
    }

    public TrainTable.Item GetContainerItem()
    {
        return containerItem;
    }
    

    private TrainTable.Item _trainItem;
    private TrainTable.Item backgroundItem;
    private TrainTable.Item containerItem;
    
    private GameObject _bloodObj;
    
    private UISlider happySlider, matureSilider;

    private float happyPlus;
    
    private UISprite canHarvest;
    private UISprite notHarvest;

    private float CD_ShowNotHarvest_Time = 3f;

    private bool IsShowNotHarvest = false;

    public EmotionState emotionState = EmotionState.Normal;
    
    /// <summary>
    /// SetPetInfo must run before Create, because Create picks the model from petType and
    /// _trainItem. Both hint sprites sit under Front_Panel, 100 units above the model position that
    /// Create has just set, at z -40. canHarvest starts visible for a Harvest or Dead pet.
    /// </summary>
    private void CreatePetObj(PetProto petData, Vector3 vec, Transform parent, bool LocalCreate = false)
    {
        id = petData.petId;
        SetPetInfo(petData, LocalCreate);
        Create(vec, parent);

        GameObject tempHarvest = new GameObject();
        tempHarvest.transform.parent = parent.FindChild("Front_Panel");
        canHarvest = tempHarvest.AddComponent<UISprite>();
        canHarvest.atlas = (UIAtlas)Resources.Load<UIAtlas>("Game/Train/Atlases/Train Atlas");
        canHarvest.spriteName = "hd";
        canHarvest.MakePixelPerfect();
        canHarvest.name = "canHarvest_" + id;
        canHarvest.transform.localPosition = new Vector3(model.transform.localPosition.x, model.transform.localPosition.y + 100f, -40f);
        if (petType == PetProto.PetType.Harvest || petType == PetProto.PetType.Dead)
        {
            canHarvest.gameObject.SetActive(true);
        }
        else
        {
            canHarvest.gameObject.SetActive(false);
        }

        // Stays hidden until ShowNotHarvest shows it; ShowBar and Update hide it again.
        GameObject tempNotHarvest = new GameObject();
        tempNotHarvest.transform.parent = parent.FindChild("Front_Panel");
        notHarvest = tempNotHarvest.AddComponent<UISprite>();
        notHarvest.atlas = (UIAtlas)Resources.Load<UIAtlas>("Game/Train/Atlases/Train Atlas");
        notHarvest.spriteName = "hd_2";
        notHarvest.MakePixelPerfect();
        notHarvest.name = "notHarvest_" + id;
        notHarvest.transform.localPosition = new Vector3(model.transform.localPosition.x, model.transform.localPosition.y + 100f, -40f);
        notHarvest.gameObject.SetActive(false);
    }

    /// <summary>
    /// With LocalCreate true, the stored creation ticks are already DateTime ticks and each
    /// deadline is derived locally. With false, every time comes from the proto as an epoch value.
    /// </summary>
    public void SetPetInfo(PetProto petData, bool LocalCreate = false)
    {
        _trainItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(petData.ItemId);
        backgroundItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(petData.backgroundItem);
        containerItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(petData.containerItem);
        

        DateTime createTime;
        if (LocalCreate)
        {
            createTimeTicks = petData.createTimeTicks;
            createTime = new DateTime(createTimeTicks);
        }
        else
        {
            createTime = petData.createTimeTicks.ToDateTimeFromEpoch(true);
            createTimeTicks = createTime.Ticks;
        }
        
        Debug.Log(string.Format("createTime : Year - {0}, Month - {1}, Day - {2}, Hour - {3}, Min - {4}, Sec - {5}",
            createTime.Year, createTime.Month, createTime.Day, createTime.Hour, createTime.Minute, createTime.Second));

        DateTime seedTime;
        if (LocalCreate)
        {
            // A locally created seed stays a Seed for 10 minutes after creation.
            seedTime = createTime.AddMinutes(10);// 10Mins
        }
        else
        {
            seedTime = petData.CdMatureTime.ToDateTimeFromEpoch(true);
        }
        seedTimeTicks = seedTime.Ticks;

        Debug.Log(string.Format("seedTime : Year - {0}, Month - {1}, Day - {2}, Hour - {3}, Min - {4}, Sec - {5}",
            seedTime.Year, seedTime.Month, seedTime.Day, seedTime.Hour, seedTime.Minute, seedTime.Second));

        DateTime happyTime;
        if (LocalCreate)
        {
            happyTime = createTime.AddMinutes(PanelTrain.happiness_time);
        }
        else
        {
            happyTime = petData.CdFoodTime.ToDateTimeFromEpoch(true);
        }
        CD_Food_Time = happyTime.Ticks;

        DateTime bigTime;
        if (LocalCreate)
        {
            // Background and container shorten growth by a share of growTime. For example,
            // growTime 600 with shares 0.1 and 0.05 gives moreTime 600 × 0.15 = 90, so bigTime
            // falls 510 minutes after creation.
            float moreTime = _trainItem.growTime * (backgroundItem.growTime + containerItem.growTime);
            bigTime = createTime.AddMinutes(_trainItem.growTime - moreTime);
        }
        else
        {
            bigTime = petData.bigTimeTicks.ToDateTimeFromEpoch(true);
        }
        bigTimeTicks = bigTime.Ticks;

        Debug.Log(string.Format("bigTime : Year - {0}, Month - {1}, Day - {2}, Hour - {3}, Min - {4}, Sec - {5}",
            bigTime.Year, bigTime.Month, bigTime.Day, bigTime.Hour, bigTime.Minute, bigTime.Second));
        
        happiness_current = petData.happinessCurrent;
        // Headroom above happiness_max from background and container; feeding is allowed while
        // happiness is below happiness_max + happyPlus.
        happyPlus = backgroundItem.moreHappiness + containerItem.moreHappiness;

        // Starting at the creation time keeps both progress ratios at 0 until the first Update.
        matureValue = createTime.Ticks;

        petColor = petData.petColor;
        petType = petData.petType;
        happiness_max = _trainItem.moreHappiness;
        // The Seed deadline is the default, and the switch below replaces it for Baby, Adult and
        // Harvest. A Dead pet keeps it, but Update does not advance Dead pets.
        matureValue_max = seedTimeTicks;
        
        colorId = _trainItem.color;
        petName = _trainItem.name;

        switch (petType)
        {
            case PetProto.PetType.Baby:
                // Baby ends at 30% of the span from creation to bigTime. For example, a
                // 1000-minute span ends Baby 300 minutes after creation.
                matureValue_max = Convert.ToInt64(createTimeTicks + (bigTimeTicks - createTimeTicks) * 0.3);
                break;
            case PetProto.PetType.Adult:
            case PetProto.PetType.Harvest:
                matureValue_max = bigTimeTicks; 
                break;
        }

        Debug.Log(string.Format("Loading PetProto -> id : {0} , createTimeTicks : {1} , happiness_currnet : {2} , petColor : {3} , petType : {4} , CD_Food_Time : {5} , trainItem Id : {6}", 
            id, createTimeTicks, happiness_current, petColor, petType, CD_Food_Time, _trainItem.id));
    }

    /// <summary>
    /// Stage of the model now shown, set by the model-selection helpers; Harvest pets record Adult
    /// because they share the adult model.
    /// </summary>
    private PetProto.PetType _modelType;

    /// <summary>
    /// Rebuilds the model when petType was changed from outside, recomputing the deadline for Baby
    /// and Adult. For Harvest it only shows the harvest hint, and for Dead it only logs.
    /// </summary>
    public void CheckModelChange()
    {

        if (_modelType != _petType)
        {
            switch (_petType)
            {
                case PetProto.PetType.Baby:
                    matureValue_max = Convert.ToInt64(createTimeTicks + (bigTimeTicks - createTimeTicks) * 0.3);
                    ChangePetModel(true);//seed to baby
                    break;
                case PetProto.PetType.Adult:
                    ChangePetModel(false);//baby to adult
                    matureValue_max = bigTimeTicks;
                    break;
                case PetProto.PetType.Harvest:
                    canHarvest.gameObject.SetActive(true);
                    break;
            }
            Debug.Log("change id : " + id + " , petType : " + _petType);
        }
    }

    /// <summary>
    /// Picks the model path, texture path and scale through one of the four helpers by petType.
    /// Seed and Dead keep the prefab's own texture. Any previous bar is destroyed before the new
    /// one is made, so repeated calls keep a single bar per pet.
    /// </summary>
    public void Create(Vector3 vec, Transform parent)
    {
        int color = colorId;
        string modelName = string.Empty;
        string modelTex = string.Empty;
        string subName = string.Empty;
        float vec_z = 0;

        if (petType == PetProto.PetType.Seed)
            SetModelSeed(color, ref modelName, ref modelTex, ref subName, ref vec_z);
        else if (petType == PetProto.PetType.Baby)
            GetYoungModel(color, ref modelName, ref modelTex, ref subName, ref vec_z);
        else if (petType == PetProto.PetType.Adult || petType == PetProto.PetType.Harvest)
            GetModelName(color, ref modelName, ref modelTex, ref subName, ref vec_z);
        else
            SetModelDead(color, ref modelName, ref modelTex, ref subName, ref vec_z);

        UnityEngine.Object modelObject = FileLoader.Load<UnityEngine.Object>(modelName);
        if (modelObject == null)
        {
            modelObject = FileLoader.Load<UnityEngine.Object>(modelName);
        }
        GameObject tempObject = (GameObject)GameObject.Instantiate(modelObject);
        // The prefab must contain a SkinnedMeshRenderer. Reading .material gives this instance its
        // own material, so the texture change below does not affect other pets.
        SkinnedMeshRenderer smr = Utils.GetCompFromSelfAndChildren<SkinnedMeshRenderer>(tempObject);
        Material m = smr.material;

        if (petType != PetProto.PetType.Seed && petType != PetProto.PetType.Dead)
        {
            Texture2D textureCache = FileLoader.Load<Texture2D>(modelTex);
            if (textureCache != null)
            {
                m.mainTexture = textureCache;
            }
        }

        tempObject.transform.parent = parent;
        // The model sits 40 units below the requested point; ChangePetModel adds those 40 back so
        // a rebuilt model lands on the same spot.
        tempObject.transform.localPosition = new Vector3(vec.x, vec.y - 40f, vec.z);
        tempObject.transform.localRotation = Quaternion.identity;
        // The helper's scale is applied to x and y only; z stays 1.
        tempObject.transform.localScale = new Vector3(vec_z, vec_z, 1);
        tempObject.name = "Pet" + petColor + "" + petType + "" + id;

        model = tempObject;
        anim = Utils.GetCompFromSelfAndChildren<Animator>(model);
        // These hashes feed SetTrigger in SetTouch and SetUprooted, and the state checks in
        // GetCurrentAnim and Update.
        touchId = Animator.StringToHash("Touch");
        uprootId = Animator.StringToHash("Uproot");
        IdleStateHash = Animator.StringToHash("Base Layer.idle");
        HarvestStateHash = Animator.StringToHash("Base Layer.attack"); //attack == harvest

        if (_bloodObj != null)
        {
            GameObject.DestroyImmediate(_bloodObj);
        }

        UnityEngine.Object BloodPrefab = Resources.Load("ui_blood"); 
        GameObject bloodTemp = (GameObject)GameObject.Instantiate(BloodPrefab);
        bloodTemp.transform.parent = parent.FindChild("Front_Panel");
        bloodTemp.transform.localPosition = new Vector3(vec.x, vec.y + 50, -40);
        bloodTemp.transform.localScale = new Vector3(1, 1, 1);
        bloodTemp.name = "Blood"+petColor+""+petType+""+id;

        _bloodObj = bloodTemp;
        
        Transform monsterBar = bloodTemp.transform.FindChild("ui_blood_monster_01");
        monsterBar.gameObject.SetActive(false);

        Transform houseBar = bloodTemp.transform.FindChild("ui_blood_house pet_01");
        houseBar.gameObject.SetActive(true);
        // Both sliders are found by child name inside the ui_blood prefab, so those children must
        // exist for UpdateSlider to work.
        happySlider = houseBar.FindChildComponent<UISlider>("ui_blood_house pet_full_meter");
        matureSilider = houseBar.FindChildComponent<UISlider>("ui_blood_house pet_happy_meter");

        // Sets the starting slider values, then shows the bar for 3 seconds.
        UpdateSlider(0, true);

        ShowBar();
    }

    /// <summary>
    /// Maps color ids 1 to 5 onto petColor; any other id falls back to Red.
    /// </summary>
    void SetModelSeed(int color, ref string modelName, ref string modelTex, ref string subName, ref float vec_z)
    {
        modelName = "wispbud_bud_01";
        modelTex = "wispbud_bud";
        vec_z = 0.7f; //change scale
        switch (color)
        {
            case 1: 
                subName = "wispbud_red_01"; 
                petColor = PetProto.PetColor.Red; 
                break;
            case 2: 
                subName = "wispbud_black_01"; 
                petColor = PetProto.PetColor.Black; 
                break;
            case 3: 
                subName = "wispbud_green_01"; 
                petColor = PetProto.PetColor.Green; 
                break;
            case 4: 
                subName = "wispbud_blue_01"; 
                petColor = PetProto.PetColor.Blue; 
                break;
            case 5: 
                subName = "wispbud_white_01"; 
                petColor = PetProto.PetColor.White; 
                break;
            default:
                subName = "wispbud_red_01";
                petColor = PetProto.PetColor.Red;
                break;
        }
        _modelType = PetProto.PetType.Seed;
    }

    /// <summary>
    /// Keeps a reference to the old model, builds the new one at the same spot through Create, then
    /// destroys the old one. On a seed-to-baby change with a non-zero changeRate, a random draw
    /// seeded from the creation ticks can swap in the changeId item. For example, changeRate 0.2
    /// and a draw of 0.15 give the variant model.
    /// </summary>
    void ChangePetModel(bool IsVariation = false)
    {
        GameObject _tempObj = model;
        Vector3 vec = model.transform.localPosition;
        vec.y = vec.y + 40;
        
        if (IsVariation && _trainItem.changeRate != 0)
        {
            FastRandom random = new FastRandom(createTimeTicks);
            float rate = Convert.ToSingle(random.NextDouble());
            if (rate <= _trainItem.changeRate)
            {
                _trainItem = DataTable<TrainTable, TrainTable.Item>.Instance.GetData(_trainItem.changeId);
            }
        }

        Create(vec, model.transform.parent); 
        GameObject.DestroyImmediate(_tempObj);
    }

    /// <summary>
    /// The baby model and texture paths come from the item's modelName at scale 0.8.
    /// </summary>
    void GetYoungModel(int color, ref string modelName, ref string modelTex, ref string subName, ref float vec_z)
    {
        modelName = "Game/Train/"+_trainItem.modelName + "_baby_01";
        modelTex = "Game/Train/Textures/" + _trainItem.modelName + "_baby";
        subName = _trainItem.modelName + "_Baby_p01";
        vec_z = 0.8f;
        _modelType = PetProto.PetType.Baby;
    }

    /// <summary>
    /// Adult and Harvest share this model, scaled by the item's modelSize.
    /// </summary>
    void GetModelName(int color, ref string modelName, ref string modelTex, ref string subName, ref float vec_z)
    {
        
        modelName = "Game/Train/" + _trainItem.modelName + "_p01";
        modelTex = "Game/Train/Textures/" + _trainItem.modelName;
        subName = _trainItem.modelName + "_Big_p01";
        vec_z = _trainItem.modelSize;
        _modelType = PetProto.PetType.Adult;
    }

    /// <summary>
    /// Fixed asset paths; the color only selects subName.
    /// </summary>
    void SetModelDead(int color, ref string modelName, ref string modelTex, ref string subName, ref float vec_z)
    {
        modelName = "Game/Train/wispbud_dead";
        modelTex = "Game/Train/Textures/wispbud_dead";
        vec_z = 0.7f;
        switch (color)
        {
            case 1: subName = "wispbud_red_dead_01"; break;
            case 2: subName = "wispbud_black_dead_01"; break;
            case 3: subName = "wispbud_green_dead_01"; break;
            case 4: subName = "wispbud_blue_dead_01"; break;
            case 5: subName = "wispbud_white_dead_01"; break;
            default:
                subName = "wispbud_red_dead_01";
                break;
        }
        _modelType = PetProto.PetType.Dead;
    }
        
    public Transform GetModelTran()
    {
        if (model != null)
        {
            return model.transform;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// A press fires the touch trigger, and passing an item also feeds the pet. At or below
    /// happiness_max a feed adds fullHappiness; above it, a feed adds moreHappiness, and only while
    /// below the cap. The sum is not clamped: with max 100, happyPlus 20, happiness 95 and
    /// fullHappiness 30, the result is 125. A Seed that reaches seedHappyGrow becomes a Baby at
    /// once, without waiting for its timer.
    /// </summary>
    public void SetTouch(bool IsTouch , TrainTable.Item trainItem = null)
    {
        isPressed = IsTouch;
        if (anim != null && isPressed)
        {
            anim.SetTrigger(touchId);
            if (trainItem != null)
            {
                if (happiness_current < happiness_max + happyPlus)
                {
                    if (happiness_current <= happiness_max)
                    {
                        happiness_current += trainItem.fullHappiness;
                        if (_petType == PetProto.PetType.Seed && happiness_current >= PanelTrain.seedHappyGrow)
                        {
                            matureValue_max = Convert.ToInt64(createTimeTicks + (bigTimeTicks - createTimeTicks) * 0.3);
                            _petType = PetProto.PetType.Baby;
                            ChangePetModel(true);
                        }
                    }
                    else
                    {
                        happiness_current += trainItem.moreHappiness;
                    }
                }
                UpdateSlider();
                ShowBar();
                Debug.Log("happiness_current : " + happiness_current);
            }
        }
    }

    /// <summary>
    /// After the uproot trigger, Update watches for the harvest animation to pass halfway before
    /// setting PreRemove.
    /// </summary>
    public void SetUprooted(bool IsTouch)
    {
        isPressed = IsTouch;
        if (anim != null && isPressed)
        {
            anim.SetTrigger(uprootId);
            _preRemove = true;            
        }
    }

    /// <summary>
    /// True when animator layer 0 is in the idle state; anim must be non-null.
    /// </summary>
    public bool GetCurrentAnim()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).nameHash == IdleStateHash)
        {
            return true;
        }
        return false;
    }

    public long GetCreateTime()
    {
        return createTimeTicks;
    }

    /// <summary>
    /// Fraction of the current stage deadline elapsed since creation, capped at 1. It is measured
    /// from creation, not from the stage start: created at 0 with a deadline at 600 minutes, the
    /// value at 150 minutes is 0.25.
    /// </summary>
    public float GetPhaseOfGrowingValue()
    {
        float val = 0;
        float tempMatureValue = Convert.ToSingle(matureValue - createTimeTicks);
        float tempMatureValue_max = Convert.ToSingle(matureValue_max - createTimeTicks);
        if (tempMatureValue >= tempMatureValue_max)
        {
            val = 1;
        }
        else
        {
            val = tempMatureValue / tempMatureValue_max;
        }
        return val;
    }

    /// <summary>
    /// Same as GetPhaseOfGrowingValue, but measured against bigTimeTicks, so it shows overall
    /// growth.
    /// </summary>
    public float GetMatureSliderValue()
    {
        float val = 0; //0~1
        float tempMatureValue = Convert.ToSingle(matureValue - createTimeTicks);
        float tempMatureValue_max = Convert.ToSingle(bigTimeTicks - createTimeTicks);
        if (tempMatureValue >= tempMatureValue_max)
        {
            val = 1;
        }
        else
        {
            val = tempMatureValue / tempMatureValue_max;
        }
        return val; 
    }

    public float GetHappySliderValue()
    {
        // Not capped at 1, since feeding can exceed happiness_max. A happiness_max of zero gives
        // Infinity or NaN rather than an exception.
        return happiness_current / happiness_max;
    }

    public string GetPhaseOfGrowingText()
    {
        // A fixed label for each growth stage; any other value returns null.
        string val = null;
        switch (_petType)
        {
            case PetProto.PetType.Seed:
                val = "幼兒期";
                break;
            case PetProto.PetType.Baby:
                val = "少年期";
                break;
            case PetProto.PetType.Adult:
                val = "成熟期";
                break;
            case PetProto.PetType.Harvest:
                val = "收成期";
                break;
            case PetProto.PetType.Dead:
                val = "死亡";
                break;
        }
        return val;
    }

    /// <summary>
    /// Remaining time until full growth, as "hours:minutes". Minutes are not zero-padded (1 h 5 min
    /// gives "1:5"), and whole days count as 24 hours each. Once the pet is grown, the text is "0:0".
    /// </summary>
    public string GetMatureSliderText()
    {
        int hour, min;
        hour = min = 0;
        long fromCreateTime = matureValue - createTimeTicks;
        long fromCreateTime_max = bigTimeTicks - createTimeTicks;
        if (fromCreateTime < fromCreateTime_max)
        {
            TimeSpan time = new TimeSpan(fromCreateTime_max - fromCreateTime);             
            // The cast truncates, so seconds are dropped: 1 h 5 min 59 s gives 1 and 5.
            hour = (int)time.TotalHours;
            min = time.Minutes;
        }
        return string.Format("{0}:{1}", hour, min);
    }

    public string GetHappySliderText()
    {
        // Convert.ToInt32 rounds halves to even, so 72.5 shows as 72. The cap shown is
        // happiness_max plus happyPlus.
        return string.Format("{0}/{1}", Convert.ToInt32(happiness_current), happiness_max + happyPlus);
    }

    public float GetCurrentHappyValue()
    {
        return happiness_current;
    }

    public void Hide()
    {
        model.SetActive(false);
    }

    public void Show()
    {
        model.SetActive(true);
    }
    
    public void UpdateSlider(int update = 0, bool firstUpdate = false)
    {
        happySlider.value = GetHappySliderValue();
        matureSilider.value = GetMatureSliderValue();
    }
    
    /// <summary>
    /// Also hides the not-harvest hint, so this path never shows both at once; the bar stays up for
    /// 3 seconds.
    /// </summary>
    public void ShowBar()
    {
        if (IsShowNotHarvest)
        {
            IsShowNotHarvest = false;
            if (notHarvest != null && notHarvest.gameObject.activeSelf)
                notHarvest.gameObject.SetActive(false);
        }
        _bloodObj.SetActive(true);
        IsShowBar = true;
        CD_ShowBar_Time = 3f;
    }
                
    public void ShowNotHarvest()
    {
        // notHarvest exists only for pets built through CreatePetObj; Update hides it after 3
        // seconds.
        notHarvest.gameObject.SetActive(true);
        IsShowNotHarvest = true;
        CD_ShowNotHarvest_Time = 3f;
    }

    private float seedGrowDegree;
    private float youngGrowDegree;
    private float bigGrowDegree;

    private bool _isHungry = false;

    public bool IsHungry
    {
        get { return _isHungry; }
    }

    public float GetGrowDegree()
    {
        float val = 0;
        // A weighted sum of the three stage degrees. For example, degrees 1, 1 and 0.5 give 0.1 +
        // 0.3 + 0.3 = 0.7.
        val = Convert.ToSingle(seedGrowDegree * 0.1 + youngGrowDegree * 0.3 + bigGrowDegree * 0.6);
        return val;
    }
    
    public void Update()
    {
        //看板
        if (IsShowBar)
        {
            CD_ShowBar_Time -= Time.deltaTime;
            if (CD_ShowBar_Time < 0)
            {
                IsShowBar = false;
                _bloodObj.SetActive(false);
            }
        }

        if (IsShowNotHarvest)
        {
            CD_ShowNotHarvest_Time -= Time.deltaTime;
            if (CD_ShowNotHarvest_Time < 0)
            {
                IsShowNotHarvest = false;
                notHarvest.gameObject.SetActive(false);
            }
        }

        // Deadlines are stored as local DateTime ticks, so they are compared with local Now ticks.
        matureValue = System.DateTime.Now.Ticks;

        if (matureValue_max != 0 && matureValue < matureValue_max)
        {
            UpdateSlider(2);
        }

        // Advances at most one stage per frame. A pet loaded long after all its deadlines steps
        // Seed, Baby, Adult, then Harvest over successive frames, because each new deadline has
        // already passed.
        if (_petType != PetProto.PetType.Harvest && _petType != PetProto.PetType.Dead)
        {
            if (matureValue_max != 0)
            {
                UpdateSlider(2);
                if (matureValue >= matureValue_max)
                {
                    switch (_petType)
                    {
                        case PetProto.PetType.Seed:
                            matureValue_max = Convert.ToInt64(createTimeTicks + (bigTimeTicks - createTimeTicks) * 0.3);
                            _petType = PetProto.PetType.Baby;
                            ChangePetModel(true);//seed to baby
                            break;
                        case PetProto.PetType.Baby:
                            _petType = PetProto.PetType.Adult;
                            ChangePetModel(false);//baby to adult
                            matureValue_max = bigTimeTicks; 
                            break;
                        case PetProto.PetType.Adult:
                            _petType = PetProto.PetType.Harvest;
                            canHarvest.gameObject.SetActive(true);
                            break;
                    }
                    Debug.Log("id : " + id + " , petType : " + _petType);
                    UpdateSlider(2);
                }
            }
        }

        // True for every stage except Dead.
        if (_petType != PetProto.PetType.Dead || _petType == PetProto.PetType.Harvest)
        {
            // Each time the food deadline passes, happiness drops by 1 plus the overdue minutes
            // divided by happiness_die, and the next check comes 3 minutes later. For example,
            // happiness_die 10 and 30 minutes overdue take away 4.
            if (matureValue > CD_Food_Time)
            {
                TimeSpan happyTime = new TimeSpan(matureValue - CD_Food_Time);
                happiness_current -= 1 + (Convert.ToSingle(happyTime.TotalMinutes) / Convert.ToSingle(PanelTrain.happiness_die));
                double nextTime = 3d;
                CD_Food_Time = System.DateTime.Now.AddMinutes(nextTime).Ticks;
                Debug.Log("id : " + id + " & happiness_current : " + happiness_current);
                UpdateSlider(1);
                // happiness_die is both the divisor above and the death threshold; at or below it
                // the pet switches to the Dead model and shows the harvest hint.
                if (happiness_current <= PanelTrain.happiness_die)
                {
                    happiness_current = 0;
                    matureValue = 0; //refresh

                    UpdateSlider(0);
                    _petType = PetProto.PetType.Dead;
                    ChangePetModel(false);
                    canHarvest.gameObject.SetActive(true);
                }
            }
        }

        // Once the harvest-state animation passes halfway after an uproot, PreRemove is raised so
        // the owner can remove the pet.
        if (_preRemove)
        {
            AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
            if (state.nameHash == HarvestStateHash && state.normalizedTime > 0.5f)
            {
                _Remove = true;
            }
        }

        // The emotionState check swaps the texture only when the band changes. Pets that are not
        // Adult or Harvest never store a new band, so this check repeats each frame without
        // effect.
        if (happiness_current >= 90 && emotionState != EmotionState.FullHappy)
        {
            if (petType == PetProto.PetType.Adult || petType == PetProto.PetType.Harvest)
            {
                emotionState = EmotionState.FullHappy;
                SkinnedMeshRenderer smr = Utils.GetCompFromSelfAndChildren<SkinnedMeshRenderer>(model);
                Material m = smr.material;
                Texture2D textureCache = FileLoader.Load<Texture2D>("Game/Train/Textures/" + _trainItem.modelName + "_happy");
                m.mainTexture = textureCache;
            }
        }
        else if (happiness_current >= 70 && happiness_current < 90 && emotionState != EmotionState.Happy)
        {
            if (petType == PetProto.PetType.Adult || petType == PetProto.PetType.Harvest)
            {
                emotionState = EmotionState.Happy;
                SkinnedMeshRenderer smr = Utils.GetCompFromSelfAndChildren<SkinnedMeshRenderer>(model);
                Material m = smr.material;
                Texture2D textureCache = FileLoader.Load<Texture2D>("Game/Train/Textures/" + _trainItem.modelName + "_happy");
                m.mainTexture = textureCache;
            }
        }
        else if (happiness_current >= 30 && happiness_current < 70 && emotionState != EmotionState.Normal)
        {
            if (petType == PetProto.PetType.Adult || petType == PetProto.PetType.Harvest)
            {
                emotionState = EmotionState.Normal;
                SkinnedMeshRenderer smr = Utils.GetCompFromSelfAndChildren<SkinnedMeshRenderer>(model);
                Material m = smr.material;
                Texture2D textureCache = FileLoader.Load<Texture2D>("Game/Train/Textures/" + _trainItem.modelName);
                m.mainTexture = textureCache;
            }
        }
        else if (happiness_current < 30 && emotionState != EmotionState.Cry)
        {
            if (petType == PetProto.PetType.Adult || petType == PetProto.PetType.Harvest)
            {
                emotionState = EmotionState.Cry;
                SkinnedMeshRenderer smr = Utils.GetCompFromSelfAndChildren<SkinnedMeshRenderer>(model);
                Material m = smr.material;
                Texture2D textureCache = FileLoader.Load<Texture2D>("Game/Train/Textures/" + _trainItem.modelName + "_hungry");
                m.mainTexture = textureCache;
            }
        }

        // The hunger threshold of 40 is separate from the mood bands: at 35 the pet is hungry
        // while its band is Normal.
        if (happiness_current < 40)
        {
            _isHungry = true;
        }
        else
        {
            _isHungry = false;
        }

    }
}
