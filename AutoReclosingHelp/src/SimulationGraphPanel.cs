using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace AutoReclosingHelp
{
    public class SimulationGraphPanel : Panel
    {
		ResourceManager resourceManager;
		//флаг вывода первых двух строк
		bool start;
		//заполненные в окнах посимуляции значения
		int[] shotNumberCBB;
		bool[][] initSettingsCheckBoxValues;
		bool[][] blockSettingsCheckBoxValues;
		bool shotJump;
		bool[] simulationInitButtonStates;
		//доп. переменные для рисования
		Font drawFont;
		SolidBrush cbOpenDrawBrush, cbCloseDrawBrush, textDrawBrush;
		Pen linePen;
		Color verticalLineColor;
		int horizontalLineThickness;
		int verticalLineThickness;
		int shotLineWidth;
		//флаг инициализации для ускорения рисования
		bool inited;
		Graphics graphics;
		//координата для отрисовки
		int currentDrawXCoord;
		//вертикали на всех графиках должны быть одинаковыми по всей длине,
		//посчитаем их y координаты единократно
		int upperLineYCoord;
		int lowerLineYCoord;
		int upperTextYCoord;
		int lowerTextYCoord;
		
		string CBCloseString;
		string CBOpenString;
		string shotString;
		string CBBString;
		string finalTripString;

		SizeF stringSize;

		public SimulationGraphPanel(ResourceManager resourceManager, int[] shotNumberCBB, bool[][] initSettingsCheckBoxValues,
                               bool[][] blockSettingsCheckBoxValues, bool shotJump, bool[] simulationInitButtonStates)
		{
			this.resourceManager = resourceManager;
			//избавляемся от мерцания при перерисовке
			DoubleBuffered = true;
			BackColor = Color.White;
			//устанавливаем локальные ссылки и переменные
			this.shotNumberCBB = shotNumberCBB;
			this.initSettingsCheckBoxValues = initSettingsCheckBoxValues;
			this.blockSettingsCheckBoxValues = blockSettingsCheckBoxValues;
			this.shotJump = shotJump;
			this.simulationInitButtonStates = simulationInitButtonStates;
			start = true;
			inited = false;
			CBCloseString = resourceManager.GetString("simulationCBCloseString");
			CBOpenString = resourceManager.GetString("simulationCBOpenString");
			shotString = resourceManager.GetString("simulationShotString");
			CBBString = resourceManager.GetString("simulationCBBString");
			finalTripString = resourceManager.GetString("simulationFinalTripString");
			cbOpenDrawBrush = new SolidBrush(Color.Green);
			cbCloseDrawBrush = new SolidBrush(Color.Red);
			textDrawBrush = new SolidBrush(Color.Black);
			verticalLineColor = Color.Black;
			graphics = CreateGraphics();
			currentDrawXCoord = 0;
			horizontalLineThickness = 3;
			verticalLineThickness = 2;
		}
		
		/// <summary>
		/// Stores the latest settings and, only on the first call, fits the font and row positions
		/// to the panel size at that moment; later resizes keep those values.
		/// </summary>
		public void simulate(int[] shotNumberCBB, bool[][] initSettingsCheckBoxValues,
			bool[][] blockSettingsCheckBoxValues, bool shotJump, bool[] simulationInitButtonStates)
		{
			//устанавливаем локальные ссылки на значения, полученные при нажатии кнопки "Симулировать"
			this.shotNumberCBB = shotNumberCBB;
			this.initSettingsCheckBoxValues = initSettingsCheckBoxValues;
			this.blockSettingsCheckBoxValues = blockSettingsCheckBoxValues;
			this.shotJump = shotJump;
			this.simulationInitButtonStates = simulationInitButtonStates;
			//если окно графиков еще не инициализировано (хотя бы раз создано), то вычисляем ширину линий при текущем разрешении
			//и устанавливаем координаты линий (поскольку мы в таком случае делаем это единократно)
			if (!inited)
			{
				int fontSize = 26;
				string widestCBString = CBCloseString;
				string widestShotString = shotString+0;
				SizeF stringCBCloseSize = graphics.MeasureString(CBCloseString, new Font("Arial", fontSize));
				SizeF stringShotSize = graphics.MeasureString(shotString+0, new Font("Arial", fontSize));
				// The label column is sized by whichever of the close and open strings is wider,
				// and that string is what the shrink loop remeasures.
				if (graphics.MeasureString(CBOpenString, new Font("Arial", fontSize)).Width>stringCBCloseSize.Width)
				{
					widestCBString = CBOpenString;
					stringCBCloseSize = graphics.MeasureString(CBOpenString, new Font("Arial", fontSize));
				}
				if (graphics.MeasureString(CBBString+0, new Font("Arial", fontSize)).Width>stringShotSize.Width)
				{
					widestShotString = CBBString + 0;
					stringShotSize = graphics.MeasureString(CBBString + 0, new Font("Arial", fontSize));
				}
				if (graphics.MeasureString(finalTripString, new Font("Arial", fontSize)).Width > stringShotSize.Width)
				{
					widestShotString = finalTripString;
					stringShotSize = graphics.MeasureString(finalTripString, new Font("Arial", fontSize));
				}
				// Shrinks the font one point at a time until the widest shot label plus a 10 px
				// margin fits in one eighth of the width left after the open/close label column,
				// so every shot segment fits across the panel, or until the font is down to 1 point.
				while (fontSize > 1 && (stringShotSize.Width + 10) > ((Width - stringCBCloseSize.Width) / 8))
				{
					fontSize--; stringCBCloseSize = graphics.MeasureString(widestCBString, new Font("Arial", fontSize));
					stringShotSize = graphics.MeasureString(widestShotString, new Font("Arial", fontSize));
				}
				shotLineWidth = (int)stringShotSize.Width;
				// Line and text rows are computed once here from the final font height and reused
				// by every repaint; the lower line sits two text heights below the upper one, with
				// each label row one text height above its line.
				upperLineYCoord = (int)(Height / 2 - stringShotSize.Height / 2);
				lowerLineYCoord = (int)(upperLineYCoord + stringShotSize.Height * 2);
				upperTextYCoord = (int)(upperLineYCoord - stringShotSize.Height);
				lowerTextYCoord = (int)(lowerLineYCoord - stringShotSize.Height);
				drawFont = new Font("Arial", fontSize);
				inited = true;
				graphics.Dispose();
			}
			//перерисовываем
			Invalidate();
		}
		//метод отрисовки графиков
		void createGraph(Graphics graphics)
		{
			drawGraphStart(graphics);
			//(не считая первых двух строк)
			//проверяем, выполнено ли условие разблокировки значения ОАПВ при первом цикле
			//увеличиваем номер цикла при каждом АПВ
			//постоянно увеличиваем currentDrawXCoord, чтобы графики росли по мере выполнения условий
			int cycle = 1;
			//текущее значение ОАПВ
			int shotPointer = 1;
			// Each pass looks for the first row whose configured shot count reaches shotPointer
			// and whose active inputs end with a start setting; on a match shotPointer jumps to
			// that row's shot count, so later passes only consider higher counts.
			while (shotPointer <= 6)
			{
				for (int OAPV = 0; OAPV < 7; OAPV++)
				{
					//флаг разрешения перетока
					//будет 1, если переток при столкновении с текущим значением ОАПВ будет разрешен в соответствующей ячейке
					//будет 0, если переток будет блокирован при тек. значении ОАПВ 
					//будет -1 иначе, то есть если ни одна из настроек при текущем ОАПВ не сработала
					int flag = -1;
					// A row whose shot count is below shotPointer is never evaluated and keeps
					// flag at -1.
					if (shotNumberCBB[OAPV] >= shotPointer)
					{
						for (int CBB = 0; CBB < 6; CBB++)
							if (simulationInitButtonStates[CBB])
							{
								//здесь блок коммутации по очереди обработки параметров
								if (flag < 0 && initSettingsCheckBoxValues[OAPV][CBB]) flag = 1;
								if (blockSettingsCheckBoxValues[OAPV][CBB]) flag = 0;
							}
					}
					// Without shotJump a row fires only when its shot count equals the current
					// cycle number, so shots must follow one another in sequence.
					if (flag == 1 && (shotJump || cycle == shotNumberCBB[OAPV]))
					{
						shotPointer = shotNumberCBB[OAPV];
						drawShot(graphics, cycle, shotPointer, OAPV+1);
						cycle++;
						break;
					}
				}
				shotPointer++;
			}
			//случай, когда упираемся в последнее разрешенное ОАПВ без промежуточных разблокировок
			for (int CBB = 0; CBB < 6; CBB++)
			{
				if (simulationInitButtonStates[CBB])
				{
					drawShot(graphics, cycle, 0, 0);
					break;
				}
			}
			// Resetting the x position and the start flag lets the next paint redraw the whole
			// chart from the left edge.
			currentDrawXCoord = 0;
			start = true;
		}
		
		//Процедуры отрисовки.
		//В одной отрисовываются первые построчные обозначения:
		void drawGraphStart(Graphics graphics)
		{
			if (start)
			{
				//находим наибольшую ширину строки для выравнивания первых двух вертикалей
				SizeF stringCBCloseSize = graphics.MeasureString(CBCloseString, drawFont);
				SizeF stringCBOpenSize = graphics.MeasureString(CBOpenString, drawFont);
				if (stringCBCloseSize.Width > stringCBOpenSize.Width)
					stringSize = stringCBCloseSize;
				else
					stringSize = stringCBOpenSize;
				//перерисовываем первые вертикали
				graphics.DrawString(CBCloseString, drawFont, cbCloseDrawBrush, currentDrawXCoord, upperTextYCoord);
				graphics.DrawString(CBOpenString, drawFont, cbOpenDrawBrush, currentDrawXCoord, lowerTextYCoord);
				//двигаемся дальше
				currentDrawXCoord += (int)stringSize.Width;
				linePen = new Pen(cbCloseDrawBrush.Color);
				linePen.Width = horizontalLineThickness;
				//линии красного цвета, начало с вертикали
				graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord + shotLineWidth/2, upperLineYCoord);
				linePen.Dispose();
				currentDrawXCoord += shotLineWidth/2;
				start = false;
			}
		}
		//выводим одно обозначение ОАПВ и лежащие под ним обозначения блоков
		//параметры - что выводят:
		//cycle - индекс цикла (номер очередной отрисовки для определения промежутка для прорисовки
		//shotPointer - само обозначение (для отрисовки первого графика)
		//CBB - значение в зеленой строке
		void drawShot(Graphics graphics, int cycle, int shotPointer, int CBB)
		{
			//текст в обозначении ОАПВ
			string shotString = "";
			//текст в зеленой строчке (индексе блока)
			string CBBString = "";
			//флаг окончания отрисовки (если граф пошел в последнее значение ОАПВ)
			bool finale = false;
			// The label is shown plain when the shot count matches the cycle and quoted when a
			// jump skipped cycles, e.g. cycle 2 reaching shot 4 prints the shot string with 4 in
			// quotes.
			if (cycle == shotPointer)
			{
				shotString = this.shotString + shotPointer;
			}
			else if (shotPointer == 0)
			{
				shotString = this.finalTripString;
				finale = true;
			}
			else shotString = "\"" + this.shotString + shotPointer + "\"";
			if (shotPointer > 0)
				CBBString = this.CBBString + CBB;
			//рассчитываем высоту и ширину обозначения ОАПВ (и блоков в зеленой строчке)
			SizeF stringSizeShot = graphics.MeasureString(shotString, drawFont);
			SizeF stringSizeCBB = graphics.MeasureString(CBBString, drawFont);
			//отрисовываем обозначения
			graphics.DrawString(shotString, drawFont, textDrawBrush, currentDrawXCoord - (int)(stringSizeShot.Width / 2)+shotLineWidth/2, upperTextYCoord);
			graphics.DrawString(CBBString, drawFont, textDrawBrush, currentDrawXCoord - (int)(stringSizeCBB.Width / 2)+shotLineWidth/2, lowerTextYCoord);
			//рисуем вертикаль, соответствующую началу обозначения ОАПВ
			//черный цвет, большая ширина
			linePen = new Pen(verticalLineColor);
			linePen.Width = verticalLineThickness;
			graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord, lowerLineYCoord);
			linePen.Dispose();
			//рисуем зеленую черту
			linePen = new Pen(cbOpenDrawBrush.Color);
			linePen.Width = horizontalLineThickness;
			graphics.DrawLine(linePen, currentDrawXCoord, lowerLineYCoord, currentDrawXCoord + shotLineWidth, lowerLineYCoord);
			linePen.Dispose();
			//передвигаем позицию к следующему отрезку
			currentDrawXCoord += shotLineWidth;
			//если это не последнее ОАПВ, то рисуем замыкающую вертикаль в конце и красную черту под ней
			if (!finale)
			{
				//черный цвет, большая ширина
				linePen = new Pen(verticalLineColor);
				linePen.Width = verticalLineThickness;
				graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord, lowerLineYCoord);
				linePen.Dispose();
				//красная черта
				linePen = new Pen(cbCloseDrawBrush.Color);
				linePen.Width = horizontalLineThickness;
				graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord + shotLineWidth/2, upperLineYCoord);
				linePen.Dispose();
				currentDrawXCoord += shotLineWidth/2;
			}
			
		}
		
		/// <summary>
		/// All drawing happens here against the paint surface, and the background is cleared first
		/// because the chart is rebuilt from scratch on each paint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			//переопределяем, что рисовать при перерисовке
			// The paint surface is not kept in the graphics field that simulate() measures with,
			// and nothing is drawn before the first simulate() has set the font.
			Graphics graphics = e.Graphics;
			graphics.FillRectangle(Brushes.White, ClientRectangle);
			if (inited)
				createGraph(graphics);
		}
	}
    
	
}
