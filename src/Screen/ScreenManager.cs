/*
 * Runs a stack of GameScreen objects as a drawable game component: it loads and unloads their
 * content, updates them from the topmost down each frame, and draws them from the bottom up with a
 * per-screen transition alpha. Update passes focus and coverage down the stack through flags on
 * the shared UpdateContext, so only the first TransitionOn or Active screen reached handles input.
 * Screens added after Initialize load their content at once, while earlier ones load in
 * LoadContent. SerializeState saves the type names and data of serializable screens to isolated
 * storage, and DeserializeState rebuilds screens from those files in the same order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;
using System.IO.IsolatedStorage;

namespace Ralvero.Common.Screen
{
	public class ScreenManager : DrawableGameComponent
	{
		/// <summary>
		/// Index 0 is the bottom screen and the last entry is the top; Draw walks forward so later
		/// screens paint over earlier ones.
		/// </summary>
		List<GameScreen> screens = new();

		/// <summary>
		/// Temporary variable meant to reduce garbage collection.
		/// </summary>
		List<GameScreen> screensToUpdate = new();

		[Obsolete]
		private SpriteFont font;
		private Texture2D blankTexture;
		private SessionContext sessionContext;
		/// <summary>
		/// Set by Initialize; decides whether AddScreen and RemoveScreen load or unload content
		/// right away or leave it to LoadContent.
		/// </summary>
		private bool isInitialized;
		private bool traceEnabled;
		string? defaultFontPath;

		[Obsolete]
		public SpriteFont Font
		{
			get { return font; }
			set { font = value; }
		}

		public bool TraceEnabled
		{
			get { return traceEnabled; }
			set { traceEnabled = value; }
		}

		public ScreenManager(Game game,
			SessionContext context) : base(game)
		{
			sessionContext = context;
		}


		[Obsolete]
		public ScreenManager(Game game,
			SessionContext context,
			string defaultFontPath) : base(game)
		{
			this.sessionContext = context;
			this.defaultFontPath = defaultFontPath;
		}

		public override void Initialize()
		{
			base.Initialize();
			isInitialized = true;
		}

		protected override void LoadContent()
		{
			// Plain texture that FadeBackBufferToBlack stretches over the whole viewport and
			// tints.
			blankTexture = sessionContext.Content.Load<Texture2D>(@$"Assets{Path.DirectorySeparatorChar}Backgrounds{Path.DirectorySeparatorChar}blank");

			if (!string.IsNullOrEmpty(defaultFontPath))
			{
				font = sessionContext.Content.Load<SpriteFont>(defaultFontPath);
			}

			// Screens added before the component was initialized get their content here.
			foreach (GameScreen screen in screens)
			{
				screen.LoadContent(sessionContext);
			}
		}

		protected override void UnloadContent()
		{
			foreach (GameScreen screen in screens)
			{
				screen.UnloadContent(sessionContext);
			}
		}

		public override void Update(GameTime gameTime)
		{
			// The session is advanced first so the UpdateContext read next reflects this frame.
			sessionContext.Update(gameTime);
			UpdateContext context = sessionContext.UpdateContext;

			// Clears per-frame screen flags before any screen sets OtherScreenHasFocus or
			// CoveredByOtherScreen.
			context.ClearScreenInformation();
			context.Update();

			// Working copy, so screens may add or remove screens during their own Update;
			// RemoveScreen also drops a removed screen from this copy so it is not updated later
			// in the same frame.
			screensToUpdate.Clear();

			foreach (GameScreen screen in screens)
			{
				screensToUpdate.Add(screen);
			}

			// Pops from the end, so the top screen goes first: for [Background, Menu, Popup] the
			// order is Popup, Menu, Background.
			while (screensToUpdate.Count > 0)
			{
				GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
				screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

				screen.Update(context);

				if (screen.ScreenState == ScreenState.TransitionOn ||
					screen.ScreenState == ScreenState.Active)
				{
					// With Popup active it takes input and sets the focus flag, so Menu skips
					// HandleInput; Menu, not being a popup, then marks Background as covered.
					if (!context.OtherScreenHasFocus)
					{
						screen.HandleInput(context.Input);
						context.OtherScreenHasFocus = true;
					}

					if (!screen.IsPopup)
					{
						context.CoveredByOtherScreen = true;
					}
				}
			}

			if (traceEnabled)
			{
				TraceScreens();
			}
		}

		private void TraceScreens()
		{
			List<string> screenNames = new List<string>();

			foreach (GameScreen screen in screens)
			{
				screenNames.Add(screen.GetType().Name);
			}

			Trace.WriteLine(string.Join(", ", screenNames));
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (GameScreen screen in screens)
			{
				// Hidden screens are not drawn at all.
				if (screen.ScreenState == ScreenState.Hidden)
				{
					continue;
				}

				// A TransitionPosition of 0 draws fully opaque (alpha 1), and 0.25 draws at alpha
				// 0.75.
				sessionContext.DrawContext.TransitionAlpha = 1f - screen.TransitionPosition;
				screen.Draw(sessionContext.DrawContext);
			}
		}

		[Obsolete]
		public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
		{
			screen.ControllingPlayer = controllingPlayer;
			screen.ScreenManager = this;
			screen.IsExiting = false;

			if (isInitialized)
			{
				screen.LoadContent(sessionContext);
			}

			screens.Add(screen);

			// The added screen becomes the top, so its gestures become the active touch gestures.
			TouchPanel.EnabledGestures = screen.EnabledGestures;
		}

		public void AddScreen(GameScreen screen)
		{
			screen.ScreenManager = this;
			screen.IsExiting = false;

			if (isInitialized)
			{
				screen.LoadContent(sessionContext);
			}

			screens.Add(screen);

			TouchPanel.EnabledGestures = screen.EnabledGestures;
		}

		public void RemoveScreen(GameScreen screen)
		{
			// Content is only unloaded here once initialized, matching when AddScreen loads it.
			if (isInitialized)
			{
				screen.UnloadContent(sessionContext);
			}

			screens.Remove(screen);
			screensToUpdate.Remove(screen);

			// Restores the gestures of the new top screen; with no screens left the gestures are
			// left unchanged.
			if (screens.Count > 0)
			{
				TouchPanel.EnabledGestures = screens[screens.Count - 1].EnabledGestures;
			}
		}

		public GameScreen[] GetScreens()
		{
			// Returns a copy, so callers can iterate it while screens are added or removed.
			return screens.ToArray();
		}

		public void FadeBackBufferToBlack(float alpha)
		{
			Viewport viewport = GraphicsDevice.Viewport;

			// Opens its own Begin/End pair, so it must be called outside any open Begin/End on the
			// same SpriteBatch; alpha 0 leaves the frame unchanged and 1 paints it fully black.
			sessionContext.SpriteBatch.Begin();

			sessionContext.SpriteBatch.Draw(blankTexture,
							 new Rectangle(0, 0, viewport.Width, viewport.Height),
							 Color.Black * alpha);

			sessionContext.SpriteBatch.End();
		}

		public void SerializeState()
		{
			using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// Old files are deleted when the folder exists; otherwise the folder is created,
				// so each save starts from an empty folder.
				if (storage.DirectoryExists("ScreenManager"))
				{
					DeleteState(storage);
				}
				else
				{
					storage.CreateDirectory("ScreenManager");
				}

				using (IsolatedStorageFileStream stream = storage.CreateFile(Path.Combine("ScreenManager", "ScreenList.dat")))
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						// Only serializable screens are listed, in stack order, one string each.
						for (int i = 0; i < screens.Count; i++)
						{
							if (screens[i].IsSerializable)
							{
								writer.Write(screens[i].GetType().AssemblyQualifiedName);
							}
						}
					}
				}

				// Counts serializable screens only, so for [A serializable, B not, C serializable]
				// A writes Screen0.dat and C writes Screen1.dat.
				int screenIndex = 0;

				for (int i = 0; i < screens.Count; i++)
				{
					if (screens[i].IsSerializable)
					{
						string filename = Path.Combine("ScreenManager", $"Screen{screenIndex}.dat");

						using (IsolatedStorageFileStream stream = storage.CreateFile(filename))
						{
							screens[i].Serialize(stream);
						}
						screenIndex++;
					}
				}
			}
		}

		public bool DeserializeState()
		{
			return DeserializeState(null);
		}

		public bool DeserializeState(SessionContext? context)
		{
			using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (storage.DirectoryExists("ScreenManager"))
				{
					try
					{
						if (storage.FileExists(Path.Combine("ScreenManager", "ScreenList.dat")))
						{
							using (IsolatedStorageFileStream stream = storage.OpenFile(Path.Combine("ScreenManager", "ScreenList.dat"), FileMode.Open, FileAccess.Read))
							{
								using (BinaryReader reader = new BinaryReader(stream))
								{
									// Reads type names until the end of the list file.
									while (reader.BaseStream.Position < reader.BaseStream.Length)
									{
										string screenTypeString = reader.ReadString();

										if (!string.IsNullOrEmpty(screenTypeString))
										{
											Type screenType = Type.GetType(screenTypeString);
											// Each saved type must have a constructor taking a
											// single SessionContext argument, which may be null.
											GameScreen? screen = Activator.CreateInstance(screenType, new object[] { context }) as GameScreen;
											AddScreen(screen);
										}
									}
								}
							}
						}

						// Pairs Screen{i}.dat with screens[i] for every screen in the list.
						for (int i = 0; i < screens.Count; i++)
						{
							string filename = Path.Combine("ScreenManager", $"Screen{i}.dat");

							using (IsolatedStorageFileStream stream = storage.OpenFile(filename, FileMode.Open, FileAccess.Read))
							{
								screens[i].Deserialize(stream);
							}
						}

						return true;
					}
					catch (Exception)
					{
						// Any failure deletes the saved files and the method returns false;
						// screens already added before the failure stay in the list.
						DeleteState(storage);
					}
				}
			}

			return false;
		}

		private void DeleteState(IsolatedStorageFile storage)
		{
			// Deletes the files but keeps the folder, which SerializeState then reuses.
			string[] fileNames = storage.GetFileNames(@$"ScreenManager{Path.DirectorySeparatorChar}*");

			foreach (string fileName in fileNames)
			{
				storage.DeleteFile(Path.Combine("ScreenManager", fileName));
			}
		}
	}
}
