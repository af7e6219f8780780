// The host's part, standing for the Unity scene and its prefabs: builds them in code with blank
// placeholder art, sets MainBehaviour's fields, then runs the frame loop.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

// Build comes first so that MainBehaviour's fields are set before Run's first Step sends it Awake.
Scene.Build();
Engine.Run();

public static class Scene
{
    public static MainBehaviour Build()
    {
        GameObject camera = new GameObject("camera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Camera cam = camera.AddComponent<Camera>();
        // With this aspect the view reaches 60 up and down and 60 × 16/9 ≈ 106.7 left and right of
        // the camera, which is the box the stub's InView tests.
        cam.orthographicSize = 60f;
        cam.aspect = 16f / 9f;
        UIDocument ui = camera.AddComponent<UIDocument>();
        // The UI tree is built from MainUI.uxml next to the executable.
        ui.Load(Path.Combine(AppContext.BaseDirectory, "MainUI.uxml"));

        // The clock: eight digit renderers in display order.
        GameObject kello = Child(camera, "kello", new Vector3(-14f, 50f, 10f));
        // Digits sit 4 apart, at local x 0 to 28, so with the clock at local x -14 the row spans
        // world x -14 to 14 around the camera.
        for (int i = 0; i < 8; i++)
            Child(kello, "digit" + i, new Vector3(4f * i, 0f, 0f)).AddComponent<SpriteRenderer>();

        // Prefabs sit under an inactive holder, so that they neither run nor show.
        GameObject prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);

        GameObject car = Child(prefabs, "car", new Vector3());
        car.AddComponent<SpriteRenderer>();
        car.AddComponent<TextMeshPro>();
        car.AddComponent<Rigidbody2D>();
        // A 20 by 8 box, which IsTouching tests against the finish line's edge.
        car.AddComponent<BoxCollider2D>().size = new Vector2(20f, 8f);
        // Renderer 2 is the body, 3 the wings and 4 the helmet.
        foreach (string part in new[] { "tyres", "body", "wings", "helmet" })
            Child(car, part, new Vector3()).AddComponent<SpriteRenderer>();

        GameObject bush = Child(prefabs, "bush", new Vector3());
        bush.AddComponent<SpriteRenderer>();
        bush.AddComponent<Destroyer>();

        GameObject finish = Child(prefabs, "finish", new Vector3());
        finish.AddComponent<SpriteRenderer>();
        // A vertical segment from y -60 to 60, the full height of the camera's view.
        finish.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0f, -60f), new Vector2(0f, 60f) };

        MainBehaviour main = camera.AddComponent<MainBehaviour>();
        main.cam = cam;
        main.ui = ui;
        main.kello = kello;
        main.prefab = car;
        main.ruoho_prefab = bush;
        main.maali_prefab = finish;
        main.URL = "localhost";
        // Sprites carry only a name, so the clock and the show command read digits by these names.
        main.Digit0Sprite = new Sprite { name = "0" };
        main.Digit1Sprite = new Sprite { name = "1" };
        main.Digit2Sprite = new Sprite { name = "2" };
        main.Digit3Sprite = new Sprite { name = "3" };
        main.Digit4Sprite = new Sprite { name = "4" };
        main.Digit5Sprite = new Sprite { name = "5" };
        main.Digit6Sprite = new Sprite { name = "6" };
        main.Digit7Sprite = new Sprite { name = "7" };
        main.Digit8Sprite = new Sprite { name = "8" };
        main.Digit9Sprite = new Sprite { name = "9" };
        main.colon = new Sprite { name = ":" };
        main.period = new Sprite { name = "." };
        return main;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }
}
