/*
 * Turns English display strings into one of ten other languages, and falls back to the English
 * itself when no translation is found. Each lookup first asks ExtLoc's file translations. It then
 * tries a built-in table keyed by the exact English text, whose rows hold one translation per
 * entry of Langs, in the same order. L works out the language on every call from ExtLoc.Override,
 * then the framework's current language, then "en", and reuses a cached row index while that
 * language string stays the same. At takes the language from its caller and matches it without the
 * cache; the table is filled once, in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GK2DayPlanner
{
    /// <summary>
    /// Holds only static state: the cached row index in _idx and _lang, and the read-only Table.
    /// The cache fields change only inside Index, which rewrites both together whenever the
    /// language string differs from the one last seen.
    /// </summary>
    internal static class FwText
    {
        /// <summary>
        /// A code's position in this array is its column in every Table row, so Langs[i] pairs with
        /// row[i]: "de" at position 1 reads row[1]. A language string is matched by prefix, so
        /// "pt-br" lands on "pt" and "zh_cn" on "zh". English has no column, so any language
        /// matching none of these codes gets -1 and the English key back. To add a language, append
        /// it here and append its text to the end of every row; inserting it in the middle would
        /// shift every later column.
        /// </summary>
        private static readonly string[] Langs = { "ru", "de", "fr", "es", "pt", "pl", "tr", "ja", "zh", "ko" };

        /// <summary>
        /// -2 marks "never worked out", which Index treats as a cache miss. -1 is a worked-out
        /// result meaning no column fits. Any value from 0 up is a position in Langs and in each
        /// row.
        /// </summary>
        private static int _idx = -2;
        /// <summary>
        /// The language _idx was worked out for.
        /// </summary>
        private static string _lang;
        /// <summary>
        /// Keys are the English strings that callers pass in, compared with the dictionary's
        /// default comparer, so a match must be exact and case-sensitive. "Window Size" would miss
        /// the "Window size" row and come back untranslated. Being readonly, the field can only be
        /// set in the static constructor.
        /// </summary>
        private static readonly Dictionary<string, string[]> Table;

        // The language's row index, -1 when it is none of ours. Worked out again when the
        // language changes.
        private static int Index
        {
            // When the cache hits, each read costs one FileLang call plus one string compare; the
            // scan over Langs runs only after the language changes.
            get
            {
                // The language is read fresh on every access rather than stored, so the cache
                // check below can notice a new override or a new game language.
                string lang = FileLang();
                // FileLang already falls back to "en", so this null guard only keeps
                // ToLowerInvariant from throwing. Lowercasing with the invariant culture makes
                // "DE-de" and "de-DE" compare equal, whatever the player's system culture. For
                // example, "ZH_CN" becomes "zh_cn".
                lang = (lang ?? "en").ToLowerInvariant();
                // A later change to the override or to the game language reaches the table lookup
                // in L as it reaches the file lookup.
                if (_idx != -2 && lang == _lang)
                    return _idx;
                // Both fields are rewritten here, before the scan, so the next read with the same
                // string hits the cache. -1 stays if no prefix matches.
                _lang = lang;
                _idx = -1;

                // The first entry that the lowercased string starts with wins. For example,
                // "pt-br" fails "ru", "de", "fr" and "es", then starts with "pt", so _idx becomes
                // 4. "en" or "it" starts with none of the codes and leaves -1.
                for (int i = 0; i < Langs.Length; i++)
                    if (lang.StartsWith(Langs[i]))
                    {
                        _idx = i;
                        // No two of the ten codes share a prefix, so stopping at the first match
                        // gives the same answer as any other search order.
                        break;
                    }

                return _idx;
            }
        }

        /// <summary>
        /// The framework read is kept in its own method that the JIT may not inline. A failure to
        /// resolve the framework type therefore surfaces at this call, which FileLang wraps in a
        /// try block, and the language falls back to "en" instead of the failure escaping from
        /// FileLang itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FrameworkLanguage()
        {
            // FileLang maps a null from here to "en".
            return GK2.Framework.FrameworkLocalization.CurrentLanguage;
        }

        /// <summary>
        /// Picks the language text that L uses, in this order: a non-blank ExtLoc.Override
        /// (trimmed, case kept), then the framework's current language, then "en". It never returns
        /// null. Each L call runs it once directly and once through Index, so a change to either
        /// source takes effect from the next lookup.
        /// </summary>
        private static string FileLang()
        {
            // A null override counts as empty. So does one made only of spaces, because Trim
            // reduces it to length 0. Either case moves on to the game language.
            string file = (ExtLoc.Override ?? "").Trim();
            // The override is returned trimmed but with its case kept. Index and IndexOf lowercase
            // it for the table, while the file lookup in L receives it as is.
            if (file.Length > 0)
                return file;

            // The variable starts as null, so a thrown exception, swallowed by the empty catch,
            // leaves the "en" fallback below in charge. For example, no override and a framework
            // language of "fr" gives "fr"; an exception or a null gives "en".
            string game = null;
            try { game = FrameworkLanguage(); }
            catch { }

            return game ?? "en";
        }

        /// <summary>
        /// Translates en into a language the caller chooses instead of the current one. It follows
        /// the same order as L: file text first, then the table, then en itself. It matches lang
        /// with IndexOf on every call and never reads or writes _idx or _lang, so it leaves L's
        /// cache alone. For example, At("Language", "pl-PL") with no file entry gets index 5 from
        /// IndexOf and returns that row's "Język". A lang that matches no prefix, such as "it",
        /// with no file entry, returns en unchanged.
        /// </summary>
        public static string At(string en, string lang)
        {
            // A file entry wins over the built-in row. A null en skips ExtLoc entirely. lang is
            // passed on exactly as given, neither trimmed nor lowercased.
            if (en != null && ExtLoc.TryGet(lang, en, out var ext))
                return ext;

            // IndexOf lowercases its own copy; the lang passed to ExtLoc above is not affected.
            int idx = IndexOf(lang);
            // Each of these cases returns the English unchanged: no matching column, a null en
            // (returned as null), English text with no row, a row too short to reach this column,
            // or an empty or null cell. A row can therefore leave one language blank, and that
            // language shows the English for this text.
            if (idx < 0 || en == null || !Table.TryGetValue(en, out var row)
                || idx >= row.Length || string.IsNullOrEmpty(row[idx]))
                return en;
            // Only a non-empty cell in the matched column reaches this line.
            return row[idx];
        }

        /// <summary>
        /// The uncached twin of the scan in Index. null counts as "en", the text is lowercased with
        /// the invariant culture, and the first Langs entry it starts with gives the result. For
        /// example, "KO" becomes "ko" and returns 9, and "en-US" returns -1.
        /// </summary>
        private static int IndexOf(string lang)
        {
            lang = (lang ?? "en").ToLowerInvariant();
            for (int i = 0; i < Langs.Length; i++)
                if (lang.StartsWith(Langs[i]))
                    return i;

            // Reached for "en", for null (which became "en" above), and for any code that starts
            // with none of the ten prefixes.
            return -1;
        }

        /// <summary>
        /// Looks up text in the current language. The file and the table are both asked with the
        /// language read afresh on each call.
        /// </summary>
        public static string L(string en)
        {
            // The file is asked with the language exactly as FileLang gives it, not lowercased;
            // only the table side lowercases. FileLang runs here and again inside Index, so one
            // call can read the framework language twice.
            if (en != null && ExtLoc.TryGet(FileLang(), en, out var ext))
                return ext;

            // Goes through the cache, so no scan over Langs happens here while the language string
            // stays the same.
            int idx = Index;
            // Same fallbacks as in At. For example, with the game language "de-DE" and no file
            // entry, Index lowercases it to "de-de", which starts with "de", so idx is 1 and
            // L("Window size") returns row[1], "Fenstergröße". With "en", idx is -1 and "Window
            // size" comes back as passed.
            if (idx < 0 || en == null || !Table.TryGetValue(en, out var row)
                || idx >= row.Length || string.IsNullOrEmpty(row[idx]))
                return en;
            return row[idx];
        }

        /// <summary>
        /// Runs once, before the first use of any FwText member, so L and At always see the
        /// complete table. Table is assigned only at the end, after every row is in place.
        /// </summary>
        static FwText()
        {
            // Rows are stored with the indexer, so a key written twice keeps its later row instead
            // of throwing as Add would. A duplicated English text silently loses its first
            // translation.
            var t = new Dictionary<string, string[]>();

            // Each row lists its translations in Langs order: ru, de, fr, es, pt, pl, tr, ja, zh,
            // ko. If a call site's English text changes and the key here does not, that call falls
            // back to English in every language.
            t["Pause the game"] = new[] { "Ставить игру на паузу", "Spiel pausieren", "Mettre le jeu en pause", "Pausar el juego", "Pausar o jogo", "Pauzuj grę", "Oyunu duraklat", "ゲームを一時停止", "暂停游戏", "게임 일시정지" };
            t["The game stands still while the week window is open, as it does for its own windows."] = new[] { "Пока открыто окно недели, игра стоит на паузе, как и при её собственных окнах.", "Das Spiel hält an, solange das Wochenfenster offen ist, wie bei seinen eigenen Fenstern.", "Le jeu est en pause tant que la fenêtre de la semaine est ouverte, comme pour ses propres fenêtres.", "El juego se detiene mientras la ventana de la semana está abierta, como con sus propias ventanas.", "O jogo fica parado enquanto a janela da semana está aberta, como nas janelas do próprio jogo.", "Gra stoi, dopóki okno tygodnia jest otwarte, tak jak przy jej własnych oknach.", "Hafta penceresi açıkken oyun, kendi pencerelerinde olduğu gibi durur.", "週のウィンドウを開いている間は、ゲーム自身のウィンドウと同じように時間が止まります。", "打开周窗口时游戏会暂停，就像游戏自己的窗口一样。", "주간 창이 열려 있는 동안 게임 자체 창처럼 게임이 멈춥니다." };
            t["Window size"] = new[] { "Размер окна", "Fenstergröße", "Taille de la fenêtre", "Tamaño de la ventana", "Tamanho da janela", "Rozmiar okna", "Pencere boyutu", "ウィンドウの大きさ", "窗口大小", "창 크기" };
            t["Size of the week window, text included. 1 is the size of the game's own windows."] = new[] { "Размер окна недели вместе с текстом. 1 — размер собственных окон игры.", "Größe des Wochenfensters samt Text. 1 ist die Größe der spieleigenen Fenster.", "Taille de la fenêtre de la semaine, texte compris. 1 correspond aux fenêtres du jeu.", "Tamaño de la ventana de la semana, texto incluido. 1 es el tamaño de las ventanas del juego.", "Tamanho da janela da semana, texto incluído. 1 é o tamanho das janelas do próprio jogo.", "Rozmiar okna tygodnia razem z tekstem. 1 to rozmiar okien samej gry.", "Metin dahil hafta penceresinin boyutu. 1, oyunun kendi pencerelerinin boyutudur.", "週ウィンドウの大きさ（文字を含む）。1はゲーム本来のウィンドウの大きさです。", "一周窗口的大小（含文字）。1 为游戏自身窗口的大小。", "주간 창의 크기(글자 포함). 1은 게임 자체 창의 크기입니다." };
            t["Open the week"] = new[] { "Открыть неделю", "Woche öffnen", "Ouvrir la semaine", "Abrir la semana", "Abrir a semana", "Otwórz tydzień", "Haftayı aç", "週を開く", "打开本周", "주간 열기" };
            t["Only when there is something"] = new[] { "Только если есть дела", "Nur wenn etwas ansteht", "Seulement s'il y a quelque chose", "Solo si hay algo", "Só se houver algo", "Tylko gdy jest coś do zrobienia", "Yalnızca yapılacak bir şey varsa", "用事がある日だけ", "仅在有事时", "할 일이 있을 때만" };
            t["Evening reminder"] = new[] { "Вечернее напоминание", "Abend-Erinnerung", "Rappel du soir", "Recordatorio de la tarde", "Lembrete da noite", "Wieczorne przypomnienie", "Akşam hatırlatması", "夕方のリマインダー", "傍晚提醒", "저녁 알림" };
            // Some keys, like this one, contain a straight apostrophe. A typographic apostrophe at
            // the call site would make a different string and miss the row.
            t["Late in a day whose weekly thing you haven't done yet, a thought bubble reminds you while there is still time."] = new[] { "Если к вечеру дело, которое бывает раз в неделю, ещё не сделано, мысль над головой напомнит о нём, пока есть время.", "Wenn das wöchentliche Ereignis des Tages abends noch nicht erledigt ist, erinnert dich eine Gedankenblase, solange noch Zeit ist.", "Si la chose de la semaine prévue ce jour n'est pas faite le soir, une bulle de pensée vous le rappelle tant qu'il est encore temps.", "Si al atardecer aún no has hecho lo semanal de ese día, un pensamiento te lo recuerda mientras haya tiempo.", "Se à tarde ainda não fez a tarefa semanal do dia, um pensamento lembra você enquanto há tempo.", "Gdy wieczorem cotygodniowa sprawa tego dnia nie jest jeszcze zrobiona, myśl nad głową przypomni o niej, póki jest czas.", "Günün haftalık işi akşama kadar yapılmadıysa, vakit varken bir düşünce balonu hatırlatır.", "その曜日の週一の用事が夕方までに済んでいなければ、間に合ううちに吹き出しで知らせます。", "如果当天每周一次的事到傍晚还没做，会趁还来得及用想法气泡提醒你。", "그날의 주간 일을 저녁까지 하지 않았다면, 아직 시간이 있을 때 생각 말풍선으로 알려 줍니다." };
            t["Day and time on the HUD"] = new[] { "День и время на экране", "Tag und Uhrzeit im HUD", "Jour et heure à l'écran", "Día y hora en pantalla", "Dia e hora na tela", "Dzień i godzina na ekranie", "Gün ve saat ekranda", "画面に曜日と時刻", "屏幕上显示日子和时间", "화면에 요일과 시간" };
            t["Today's day and the time on a small plate under the likes counter."] = new[] { "День недели и время на маленькой табличке под счётчиком лайков.", "Wochentag und Uhrzeit auf einem kleinen Schild unter dem Likes-Zähler.", "Le jour et l'heure sur une petite plaque sous le compteur de likes.", "El día y la hora en una placa bajo el contador de Me gusta.", "O dia e a hora numa plaquinha sob o contador de likes.", "Dzień i godzina na tabliczce pod licznikiem lajków.", "Gün ve saat, beğeni sayacının altındaki küçük levhada.", "いいねカウンターの下の小さな札に曜日と時刻。", "点赞计数下方的小牌子显示日子和时间。", "좋아요 카운터 아래 작은 판에 요일과 시간." };
            t["Click it to open the week"] = new[] { "Клик открывает неделю", "Klick öffnet die Woche", "Un clic ouvre la semaine", "Un clic abre la semana", "Um clique abre a semana", "Kliknięcie otwiera tydzień", "Tıklayınca hafta açılır", "クリックで週を開く", "点击打开一周", "클릭하면 한 주 열기" };
            t["Clicking the day and time plate opens the week. The plate is only there while the day and time on the HUD are on."] = new[] { "Щелчок по плашке с днём и временем открывает неделю. Плашка есть, только пока включены день и время на экране.", "Ein Klick auf das Schild mit Tag und Uhrzeit öffnet die Woche. Das Schild gibt es nur, solange Tag und Uhrzeit im HUD eingeschaltet sind.", "Un clic sur la plaque du jour et de l'heure ouvre la semaine. La plaque n'existe que tant que le jour et l'heure à l'écran sont activés.", "Un clic en la placa del día y la hora abre la semana. La placa solo está mientras el día y la hora en pantalla estén activados.", "Um clique na placa do dia e da hora abre a semana. A placa só existe enquanto o dia e a hora na tela estiverem ativados.", "Kliknięcie tabliczki z dniem i godziną otwiera tydzień. Tabliczka jest tylko wtedy, gdy dzień i godzina na ekranie są włączone.", "Gün ve saat levhasına tıklamak haftayı açar. Levha yalnızca ekranda gün ve saat açıkken vardır.", "曜日と時刻の札をクリックすると週を開きます。札は「画面に曜日と時刻」がオンの間だけ表示されます。", "点击日子和时间的牌子打开一周。只有开启“屏幕上显示日子和时间”时才有这块牌子。", "요일과 시간 판을 클릭하면 한 주가 열립니다. 판은 화면에 요일과 시간을 켜 둔 동안에만 있습니다." };
            t["Mention the orders"] = new[] { "Упоминать заказы", "Aufträge erwähnen", "Parler des commandes", "Mencionar los pedidos", "Mencionar os pedidos", "Wspominaj zlecenia", "Siparişlerden bahset", "注文にも触れる", "提及订单", "주문 언급" };
            t["Say what the day allows"] = new[] { "Говорить, что можно сделать", "Sagen, was der Tag erlaubt", "Dire ce que permet le jour", "Decir qué permite el día", "Dizer o que o dia permite", "Mów, na co pozwala dzień", "Günün neye izin verdiğini söyle", "その日にできることを言う", "说明今天能做什么", "그날 할 수 있는 것 알려주기" };
            t["Off leaves just the name of the day."] = new[] { "Если выключено, остаётся только название дня.", "Aus lässt nur den Namen des Tages.", "Désactivé, seul le nom du jour reste.", "Desactivado, solo queda el nombre del día.", "Desligado, fica só o nome do dia.", "Wyłączone zostawia tylko nazwę dnia.", "Kapalıyken yalnızca günün adı kalır.", "オフにすると曜日名だけになります。", "关闭后只显示当天的名称。", "끄면 요일 이름만 남습니다." };
            t["Open the panel instead"] = new[] { "Открывать окно вместо мысли", "Stattdessen das Fenster öffnen", "Ouvrir le panneau à la place", "Abrir el panel en su lugar", "Abrir o painel em vez disso", "Zamiast tego otwórz panel", "Bunun yerine paneli aç", "代わりにパネルを開く", "改为打开面板", "대신 패널 열기" };
            t["Open the full week panel in the morning instead of the bubble."] = new[] { "Утром открывать окно недели вместо мысли над головой.", "Morgens das ganze Wochenfenster öffnen statt der Gedankenblase.", "Le matin, ouvrir le panneau de la semaine au lieu de la bulle.", "Por la mañana, abrir el panel de la semana en vez de la burbuja.", "De manhã, abrir o painel da semana em vez do balão.", "Rano otwieraj panel tygodnia zamiast dymka.", "Sabah balon yerine tüm hafta panelini açın.", "朝、吹き出しの代わりに週のパネルを開きます。", "早上打开整周面板，而不是气泡。", "아침에 말풍선 대신 주간 패널을 엽니다." };
            t["After loading a save"] = new[] { "После загрузки сохранения", "Nach dem Laden eines Spielstands", "Après le chargement d'une partie", "Tras cargar una partida", "Depois de carregar um jogo", "Po wczytaniu zapisu", "Kayıt yüklendikten sonra", "セーブを読み込んだ後", "读取存档后", "저장 불러온 후" };
            t["Also show the reminder a few seconds after you load a save, so you know where you are in the week."] = new[] { "Показывать напоминание и через пару секунд после загрузки сохранения, чтобы сразу понять, какой сейчас день недели.", "Die Erinnerung auch ein paar Sekunden nach dem Laden eines Spielstands zeigen, damit du weißt, wo du in der Woche stehst.", "Afficher aussi le rappel quelques secondes après le chargement d'une partie, pour savoir où vous en êtes dans la semaine.", "Mostrar también el recordatorio unos segundos después de cargar una partida, para saber en qué día de la semana estás.", "Mostrar o lembrete também alguns segundos depois de carregar um jogo, para saber em que dia da semana você está.", "Pokazuj przypomnienie także kilka sekund po wczytaniu zapisu, by wiedzieć, jaki to dzień tygodnia.", "Kayıt yüklendikten birkaç saniye sonra da hatırlatmayı gösterin, böylece haftanın hangi gününde olduğunu bilirsiniz.", "セーブを読み込んだ数秒後にもお知らせを出し、今が週のどの日かわかるようにします。", "读取存档几秒后也显示提醒，让你知道现在是一周中的哪一天。", "저장을 불러온 몇 초 뒤에도 알림을 띄워, 지금이 주중 어느 날인지 알 수 있게 합니다." };
            t["Think about today"] = new[] { "Подумать о сегодняшнем дне", "Über heute nachdenken", "Penser à aujourd'hui", "Pensar en el día de hoy", "Pensar no dia de hoje", "Pomyśl o dzisiejszym dniu", "Bugünü düşün", "今日のことを考える", "想想今天", "오늘 생각하기" };
            t["Shows today's thought bubble right now, whatever the time."] = new[] { "Показывает облачко с мыслью о сегодняшнем дне прямо сейчас, в любое время.", "Zeigt die Gedankenblase zum heutigen Tag sofort, egal zu welcher Uhrzeit.", "Affiche tout de suite la bulle de pensée du jour, quelle que soit l'heure.", "Muestra ahora mismo la burbuja de pensamiento del día, sea la hora que sea.", "Mostra agora mesmo o balão de pensamento do dia, a qualquer hora.", "Pokazuje dymek z myślą o dzisiejszym dniu od razu, o dowolnej porze.", "Bugünün düşünce balonunu saat kaç olursa olsun hemen gösterir.", "時間に関係なく、今日の考えの吹き出しをすぐに表示します。", "无论何时，立即显示今天的思考气泡。", "시간과 상관없이 오늘의 생각 말풍선을 바로 보여 줍니다." };
            t["Morning reminder"] = new[] { "Утреннее напоминание", "Morgendliche Erinnerung", "Rappel du matin", "Recordatorio matutino", "Lembrete da manhã", "Poranne przypomnienie", "Sabah hatırlatması", "朝のお知らせ", "早晨提醒", "아침 알림" };
            t["A thought bubble over your head when a new day starts, saying what the day is good for."] = new[] { "Мысль над головой в начале нового дня: для чего этот день подходит.", "Eine Gedankenblase über deinem Kopf zu Beginn eines neuen Tages, die sagt, wofür der Tag gut ist.", "Une bulle de pensée au-dessus de votre tête au début d'un nouveau jour, qui dit à quoi il est bon.", "Una burbuja de pensamiento sobre tu cabeza al empezar un día, que dice para qué sirve.", "Um balão de pensamento sobre sua cabeça no início de um novo dia, dizendo para que ele serve.", "Dymek myśli nad głową na początku nowego dnia, mówiący, do czego ten dzień się nadaje.", "Yeni bir gün başladığında başınızın üstünde, günün neye uygun olduğunu söyleyen bir düşünce balonu.", "新しい日の始まりに、その日に向いていることを頭上の吹き出しで知らせます。", "新的一天开始时，头顶出现想法气泡，说明今天适合做什么。", "새 날이 시작되면 머리 위 생각 말풍선으로 그날 하기 좋은 일을 알려줍니다." };
            t["Opens and closes the week panel."] = new[] { "Открывает и закрывает окно недели.", "Öffnet und schließt das Wochenfenster.", "Ouvre et ferme le panneau de la semaine.", "Abre y cierra el panel de la semana.", "Abre e fecha o painel da semana.", "Otwiera i zamyka panel tygodnia.", "Hafta panelini açar ve kapatır.", "週のパネルを開閉します。", "打开和关闭本周面板。", "주간 패널을 열고 닫습니다." };

            // Long sentences work as keys too, because the whole text is hashed and compared.
            // Changing a single word of the English at the call site sends that text back to
            // English for all ten languages.
            t["A morning thought on what the day of the week is good for, plus your town orders at a glance. Inspired by Quillon's Thoughtful Reminders for Graveyard Keeper."] = new[] { "Утренняя мысль о том, для чего подходит этот день недели, и ваши городские заказы одним взглядом. По мотивам Thoughtful Reminders от Quillon для Graveyard Keeper.", "Ein morgendlicher Gedanke dazu, wofür der Wochentag gut ist, und deine Stadtaufträge auf einen Blick. Inspiriert von Quillons Thoughtful Reminders für Graveyard Keeper.", "Une pensée du matin sur ce à quoi sert le jour de la semaine, et vos commandes de la ville d'un coup d'œil. Inspiré de Thoughtful Reminders de Quillon pour Graveyard Keeper.", "Un pensamiento matutino sobre para qué sirve el día de la semana, y tus pedidos de la ciudad de un vistazo. Inspirado en Thoughtful Reminders de Quillon para Graveyard Keeper.", "Um pensamento matinal sobre para que serve o dia da semana, e seus pedidos do povoado num relance. Inspirado em Thoughtful Reminders, de Quillon, para Graveyard Keeper.", "Poranna myśl o tym, do czego nadaje się dzień tygodnia, i zlecenia miasta w skrócie. Na podstawie Thoughtful Reminders autorstwa Quillon dla Graveyard Keeper.", "Haftanın gününün neye uygun olduğuna dair bir sabah düşüncesi ve kasaba siparişlerine hızlı bakış. Quillon'un Graveyard Keeper için yaptığı Thoughtful Reminders'tan esinlenmiştir.", "その曜日に向いていることを朝の吹き出しで知らせ、町の注文もひと目で確認できます。Quillon 作の Graveyard Keeper 用 MOD「Thoughtful Reminders」に着想を得ています。", "早晨提示这一天适合做什么，并一眼看到你的城镇订单。灵感来自 Quillon 为 Graveyard Keeper 制作的 Thoughtful Reminders。", "아침마다 그 요일에 하기 좋은 일을 알려주고, 마을 주문을 한눈에 보여줍니다. Quillon의 Graveyard Keeper용 모드 Thoughtful Reminders에서 영감을 받았습니다." };

            t["Add a line when a finished town order waits at the order board for its reward."] = new[] { "Добавлять строку, когда выполненный городской заказ ждёт награды у доски заказов.", "Eine Zeile, wenn ein fertiger Stadtauftrag an der Auftragstafel auf seine Belohnung wartet.", "Ajoute une ligne quand une commande de la ville terminée attend sa récompense au tableau.", "Añade una línea cuando un pedido de la ciudad terminado espera su recompensa en el tablón.", "Adiciona uma linha quando um pedido do povoado concluído espera a recompensa no quadro.", "Dodaje wiersz, gdy wykonane zlecenie miasta czeka na nagrodę przy tablicy.", "Tamamlanmış bir kasaba siparişi panoda ödülünü beklerken bir satır ekler.", "完了した町の注文が注文ボードで報酬を待っているとき、一行加える。", "当已完成的城镇订单在订单板等待领奖时，加一行提示。", "완료된 마을 주문이 주문 게시판에서 보상을 기다리면 한 줄 추가." };
            t["Skip the reminder on a day that allows nothing and has no order ready to hand in."] = new[] { "Не напоминать в день, когда ничего не открыто и нет готовых к сдаче заказов.", "Keine Erinnerung an einem Tag, der nichts erlaubt und keinen fertigen Auftrag hat.", "Pas de rappel un jour qui ne permet rien et sans commande prête à rendre.", "Sin recordatorio un día que no permite nada y sin pedido listo para entregar.", "Sem lembrete num dia que não permite nada e sem pedido pronto para entregar.", "Bez przypomnienia w dzień, który nic nie umożliwia i nie ma gotowego zlecenia.", "Hiçbir şeye izin vermeyen ve teslime hazır siparişi olmayan günde hatırlatma yok.", "何もできず、渡せる注文もない日は知らせない。", "当天没有可做的事、也没有可交付的订单时不提醒。", "할 일이 없고 넘길 주문도 없는 날은 알리지 않음." };
            t["When in the morning (game hour)"] = new[] { "Когда утром (час игры)", "Wann am Morgen (Spielstunde)", "Quand le matin (heure du jeu)", "Cuándo por la mañana (hora del juego)", "Quando de manhã (hora do jogo)", "Kiedy rano (godzina w grze)", "Sabah ne zaman (oyun saati)", "朝のいつ（ゲーム内の時刻）", "早晨何时（游戏时间）", "아침 언제(게임 시간)" };
            // The example time inside this key is just part of the text. The table only stores
            // words and takes no part in turning a game hour into a clock time.
            t["Game hour after midnight when the thought appears, e.g. 1.2 = 01:12. Asleep then? It comes when you wake up."] = new[] { "Час игры после полуночи, когда появляется мысль, например 1.2 = 01:12. Если вы спите, она придёт, когда проснётесь.", "Spielstunde nach Mitternacht, zu der der Gedanke kommt, z. B. 1.2 = 01:12. Schläfst du dann, kommt er beim Aufwachen.", "Heure du jeu après minuit où la pensée apparaît, p. ex. 1.2 = 01:12. Endormi à ce moment ? Elle vient au réveil.", "Hora del juego tras la medianoche en que aparece el pensamiento, p. ej. 1.2 = 01:12. ¿Dormido? Llega al despertar.", "Hora do jogo depois da meia-noite em que o pensamento aparece, ex. 1.2 = 01:12. Dormindo? Ele vem quando você acordar.", "Godzina w grze po północy, gdy pojawia się myśl, np. 1.2 = 01:12. Śpisz? Przyjdzie po przebudzeniu.", "Düşüncenin geldiği gece yarısından sonraki oyun saati, ör. 1.2 = 01:12. Uyuyorsanız uyandığınızda gelir.", "考えが浮かぶ真夜中過ぎのゲーム内の時刻（例: 1.2 = 01:12）。寝ていれば起きたときに出る。", "午夜后想法出现的游戏时间，例如 1.2 = 01:12。那时在睡觉？醒来时出现。", "자정 이후 생각이 떠오르는 게임 시간, 예: 1.2 = 01:12. 자고 있으면 깨어날 때 나옴." };
            t["Remind: no sermon yet (Wrath)"] = new[] { "Напомнить: проповеди ещё не было (Гнев)", "Erinnern: noch keine Predigt (Zorn)", "Rappel : pas encore de sermon (Colère)", "Recordar: aún no hubo sermón (Ira)", "Lembrar: ainda sem sermão (Ira)", "Przypomnij: jeszcze bez kazania (Gniew)", "Hatırlat: henüz vaaz yok (Öfke)", "知らせる：まだ説教していない（憤怒）", "提醒：还没布道（愤怒）", "알림: 아직 설교 안 함(분노)" };
            t["Late on Wrath, if you haven't held this week's sermon at the church yet."] = new[] { "Вечером в Гнев, если вы ещё не провели проповедь в церкви на этой неделе.", "Spät am Zorn-Tag, wenn du die Predigt dieser Woche in der Kirche noch nicht gehalten hast.", "Tard le jour de Colère, si vous n'avez pas encore fait le sermon de la semaine à l'église.", "Tarde en Ira, si aún no has dado el sermón de la semana en la iglesia.", "No fim da Ira, se você ainda não fez o sermão da semana na igreja.", "Późno w Gniew, jeśli nie wygłosiłeś jeszcze kazania w tym tygodniu.", "Öfke günü geç saatte, bu haftanın vaazını kilisede henüz vermediyseniz.", "憤怒の日の遅く、今週の説教を教会でまだしていなければ。", "愤怒日傍晚，若本周还没在教堂布道。", "분노의 날 늦게, 이번 주 설교를 아직 교회에서 하지 않았으면." };
            t["Remind: no one raised yet (Envy)"] = new[] { "Напомнить: никого не воскресили (Зависть)", "Erinnern: noch niemand erweckt (Neid)", "Rappel : personne ressuscité (Jalousie)", "Recordar: nadie resucitado (Envidia)", "Lembrar: ninguém ressuscitado (Inveja)", "Przypomnij: nikt nie wskrzeszony (Zawiść)", "Hatırlat: kimse diriltilmedi (Kıskançlık)", "知らせる：まだ誰も復活させていない（嫉妬）", "提醒：还没复活任何人（嫉妒）", "알림: 아직 아무도 부활 안 함(질투)" };
            t["Late on Envy, if you haven't used the resurrection device yet; it has power only that day."] = new[] { "Вечером в Зависть, если вы ещё не воспользовались устройством для воскрешения: энергия у него только в этот день.", "Spät am Neid-Tag, wenn du das Wiederbelebungsgerät noch nicht benutzt hast; es hat nur an diesem Tag Strom.", "Tard le jour de Jalousie, si vous n'avez pas encore utilisé le dispositif de résurrection ; il n'a du courant que ce jour-là.", "Tarde en Envidia, si aún no has usado el dispositivo de resurrección; solo tiene energía ese día.", "No fim da Inveja, se você ainda não usou o dispositivo de ressurreição; ele só tem energia nesse dia.", "Późno w Zawiść, jeśli nie użyłeś jeszcze urządzenia do wskrzeszania; ma zasilanie tylko tego dnia.", "Kıskançlık günü geç saatte, diriltme cihazını henüz kullanmadıysanız; yalnızca o gün enerjisi var.", "嫉妬の日の遅く、復活装置をまだ使っていなければ。電力はその日だけ。", "嫉妒日傍晚，若还没用复活装置；它只有那天有电。", "질투의 날 늦게, 부활 장치를 아직 쓰지 않았으면. 그날만 전력이 있음." };
            t["Remind: free order slots (Pride)"] = new[] { "Напомнить: есть свободные места для заказов (Гордыня)", "Erinnern: freie Auftragsplätze (Stolz)", "Rappel : emplacements de commande libres (Orgueil)", "Recordar: huecos de pedido libres (Orgullo)", "Lembrar: vagas de pedido livres (Orgulho)", "Przypomnij: wolne miejsca na zlecenia (Pycha)", "Hatırlat: boş sipariş yeri (Kibir)", "知らせる：注文枠が空いている（傲慢）", "提醒：有空闲订单位（傲慢）", "알림: 빈 주문 칸(자만)" };
            t["Late on Pride, if order slots are still free; new town orders can be taken only on Pride."] = new[] { "Вечером в Гордыню, если остались свободные места: новые городские заказы берут только в Гордыню.", "Spät am Stolz-Tag, wenn noch Auftragsplätze frei sind; neue Stadtaufträge gibt es nur an diesem Tag.", "Tard le jour d'Orgueil, s'il reste des emplacements libres ; les commandes ne se prennent que ce jour-là.", "Tarde en Orgullo, si quedan huecos libres; los pedidos de la ciudad solo se aceptan ese día.", "No fim do Orgulho, se ainda há vagas livres; pedidos do povoado só são aceitos nesse dia.", "Późno w Pychę, jeśli są wolne miejsca; nowe zlecenia miasta przyjmuje się tylko tego dnia.", "Kibir günü geç saatte, boş sipariş yeri varsa; yeni kasaba siparişleri yalnızca o gün alınır.", "傲慢の日の遅く、注文枠が空いていれば。新しい町の注文はその日しか受けられない。", "傲慢日傍晚，若还有空闲订单位；新的城镇订单只能在那天接。", "자만의 날 늦게, 주문 칸이 비어 있으면. 새 마을 주문은 그날만 받을 수 있음." };
            t["Remind: PR Machine not running (Gluttony)"] = new[] { "Напомнить: ПиАР-машина не запущена (Чревоугодие)", "Erinnern: PR-Maschine läuft nicht (Völlerei)", "Rappel : machine de RP à l'arrêt (Gourmandise)", "Recordar: máquina de RR. PP. parada (Gula)", "Lembrar: máquina de RP parada (Gula)", "Przypomnij: maszyna PR nie działa (Łakomstwo)", "Hatırlat: PR makinesi çalışmıyor (Oburluk)", "知らせる：PRマシンが止まっている（暴食）", "提醒：恐慌消减机没运转（暴食）", "알림: PR 장치 멈춤(식욕)" };
            t["Late on Gluttony, if the PR Machine isn't running; it can be loaded only that day."] = new[] { "Вечером в Чревоугодие, если ПиАР-машина не запущена: загрузить её можно только в этот день.", "Spät am Völlerei-Tag, wenn die PR-Maschine nicht läuft; beladen lässt sie sich nur an diesem Tag.", "Tard le jour de Gourmandise, si la machine de RP ne tourne pas ; on ne peut la charger que ce jour-là.", "Tarde en Gula, si la máquina de RR. PP. no está en marcha; solo se puede cargar ese día.", "No fim da Gula, se a máquina de RP não está ligada; só dá para carregá-la nesse dia.", "Późno w Łakomstwo, jeśli maszyna PR nie działa; załadować ją można tylko tego dnia.", "Oburluk günü geç saatte, PR makinesi çalışmıyorsa; yalnızca o gün yüklenebilir.", "暴食の日の遅く、PRマシンが動いていなければ。装填できるのはその日だけ。", "暴食日傍晚，若恐慌消减机没运转；只有那天能装填。", "식욕의 날 늦게, PR 장치가 돌아가지 않으면. 그날만 채울 수 있음." };
            t["Remind: no battle yet (Sloth)"] = new[] { "Напомнить: битвы ещё не было (Уныние)", "Erinnern: noch keine Schlacht (Trägheit)", "Rappel : pas encore de bataille (Paresse)", "Recordar: aún sin batalla (Pereza)", "Lembrar: ainda sem batalha (Preguiça)", "Przypomnij: jeszcze bez bitwy (Lenistwo)", "Hatırlat: henüz savaş yok (Tembellik)", "知らせる：まだ戦っていない（怠惰）", "提醒：还没战斗（懒惰）", "알림: 아직 전투 안 함(나태)" };
            t["Late on Sloth, if the map offers a battle and you haven't fought it."] = new[] { "Вечером в Уныние, если на карте есть битва, а вы ещё не сражались.", "Spät am Trägheit-Tag, wenn die Karte eine Schlacht anbietet und du sie nicht geschlagen hast.", "Tard le jour de Paresse, si la carte propose une bataille et que vous ne l'avez pas livrée.", "Tarde en Pereza, si el mapa ofrece una batalla y no la has librado.", "No fim da Preguiça, se o mapa oferece uma batalha e você não lutou.", "Późno w Lenistwo, jeśli mapa oferuje bitwę, a ty jej nie stoczyłeś.", "Tembellik günü geç saatte, haritada savaş varsa ve henüz savaşmadıysanız.", "怠惰の日の遅く、地図に戦闘があり、まだ戦っていなければ。", "懒惰日傍晚，若地图上有战斗而你还没打。", "나태의 날 늦게, 지도에 전투가 있는데 아직 싸우지 않았으면." };
            t["Remind: blue crystals still lying (Lust)"] = new[] { "Напомнить: синие кристаллы ещё лежат (Похоть)", "Erinnern: blaue Kristalle liegen noch (Lust)", "Rappel : cristaux bleus toujours là (Luxure)", "Recordar: cristales azules aún ahí (Lujuria)", "Lembrar: cristais azuis ainda lá (Luxúria)", "Przypomnij: niebieskie kryształy wciąż leżą (Nieczystość)", "Hatırlat: mavi kristaller hâlâ duruyor (Şehvet)", "知らせる：青い結晶が残っている（色欲）", "提醒：蓝水晶还在（色欲）", "알림: 푸른 수정이 아직 있음(색욕)" };
            t["Late on Lust, if the Goddess's blue crystals still lie by her statue; she weeps new ones on Envy only after they're picked up."] = new[] { "Вечером в Похоть, если синие кристаллы Богини ещё лежат у статуи: новые она плачет в Зависть, только когда эти заберут.", "Spät am Lust-Tag, wenn die blauen Kristalle der Göttin noch bei ihrer Statue liegen; neue weint sie am Neid-Tag erst, wenn diese aufgehoben sind.", "Tard le jour de Luxure, si les cristaux bleus de la Déesse sont encore près de sa statue ; elle n'en pleure de nouveaux le jour de Jalousie qu'une fois ceux-ci ramassés.", "Tarde en Lujuria, si los cristales azules de la Diosa siguen junto a su estatua; solo llora nuevos en Envidia cuando se recogen.", "No fim da Luxúria, se os cristais azuis da Deusa ainda estão junto à estátua; ela só chora novos na Inveja depois que forem recolhidos.", "Późno w Nieczystość, jeśli niebieskie kryształy Bogini wciąż leżą przy posągu; nowe wypłacze w Zawiść dopiero po ich zabraniu.", "Şehvet günü geç saatte, Tanrıça'nın mavi kristalleri hâlâ heykelin yanındaysa; yenilerini Kıskançlık günü ancak bunlar alınınca döker.", "色欲の日の遅く、女神の青い結晶がまだ像のそばにあれば。拾うまで嫉妬の日に新しい結晶は出ない。", "色欲日傍晚，若女神的蓝水晶还在雕像旁；拿走后她才会在嫉妒日流出新的。", "색욕의 날 늦게, 여신의 푸른 수정이 아직 석상 옆에 있으면. 주워야 질투의 날에 새로 흘림." };
            t["Remind: corpse count (Wrath)"] = new[] { "Напомнить: число трупов (Гнев)", "Erinnern: Leichenzahl (Zorn)", "Rappel : nombre de cadavres (Colère)", "Recordar: número de cadáveres (Ira)", "Lembrar: número de corpos (Ira)", "Przypomnij: liczba zwłok (Gniew)", "Hatırlat: ceset sayısı (Öfke)", "知らせる：死体の数（憤怒）", "提醒：尸体数量（愤怒）", "알림: 시체 수(분노)" };
            t["Late on Wrath, if you haven't told Agatha how many corpses you need; only possible on Wrath, and her answer stays until you change it."] = new[] { "Вечером в Гнев, если вы не сказали Агате, сколько трупов нужно: это можно только в Гнев, и её ответ действует, пока вы его не измените.", "Spät am Zorn-Tag, wenn du Agatha nicht gesagt hast, wie viele Leichen du brauchst; das geht nur an Zorn, und ihre Antwort gilt, bis du sie änderst.", "Tard le jour de Colère, si vous n'avez pas dit à Agatha combien de cadavres il vous faut ; possible seulement ce jour-là, et sa réponse reste jusqu'à ce que vous la changiez.", "Tarde en Ira, si no le has dicho a Ágata cuántos cadáveres necesitas; solo se puede en Ira y su respuesta se mantiene hasta que la cambies.", "No fim da Ira, se você não disse à Agatha quantos corpos precisa; só dá na Ira, e a resposta dela vale até você mudar.", "Późno w Gniew, jeśli nie powiedziałeś Agacie, ile zwłok potrzebujesz; można tylko w Gniew, a jej odpowiedź obowiązuje, dopóki jej nie zmienisz.", "Öfke günü geç saatte, Agatha'ya kaç ceset gerektiğini söylemediyseniz; yalnızca Öfke günü olur ve cevabı siz değiştirene kadar geçerli.", "憤怒の日の遅く、アガサに必要な死体の数を伝えていなければ。憤怒の日だけで、答えは変えるまで続く。", "愤怒日傍晚，若还没告诉阿加莎你需要多少尸体；只能在愤怒日，她的答复在你更改前一直有效。", "분노의 날 늦게, 애거서에게 필요한 시체 수를 말하지 않았으면. 분노의 날만 가능하고, 바꾸기 전까지 그 답이 유지됨." };
            t["Remind: rewards at the order board"] = new[] { "Напомнить: награды у доски заказов", "Erinnern: Belohnungen an der Auftragstafel", "Rappel : récompenses au tableau", "Recordar: recompensas en el tablón", "Lembrar: recompensas no quadro", "Przypomnij: nagrody przy tablicy", "Hatırlat: panodaki ödüller", "知らせる：注文ボードの報酬", "提醒：订单板上的奖励", "알림: 주문 게시판의 보상" };
            t["Late on any day, if finished town orders wait at the order board for their reward. Quiet while Clerk Desk's clerk collects them."] = new[] { "Вечером в любой день, если выполненные заказы ждут награды у доски заказов. Молчит, пока награды забирает клерк из Clerk Desk.", "Spät an jedem Tag, wenn fertige Stadtaufträge an der Auftragstafel auf ihre Belohnung warten. Still, solange der Schreiber von Clerk Desk sie abholt.", "Tard chaque jour, si des commandes terminées attendent leur récompense au tableau. Silencieux tant que le commis de Clerk Desk les récupère.", "Tarde cualquier día, si pedidos terminados esperan su recompensa en el tablón. Calla mientras el oficinista de Clerk Desk las recoge.", "No fim de qualquer dia, se pedidos concluídos esperam a recompensa no quadro. Fica quieto enquanto o escriturário do Clerk Desk as recolhe.", "Późno każdego dnia, jeśli wykonane zlecenia czekają na nagrodę przy tablicy. Milczy, gdy nagrody odbiera urzędnik z Clerk Desk.", "Her gün geç saatte, tamamlanan siparişler panoda ödülünü bekliyorsa. Clerk Desk'in katibi topluyorsa sessiz kalır.", "毎日遅く、完了した注文が注文ボードで報酬を待っていれば。Clerk Deskの事務員が受け取る間は表示しない。", "任意一天傍晚，若已完成的订单在订单板等待领奖。Clerk Desk 的文员代领时不提醒。", "매일 늦게, 완료된 주문이 주문 게시판에서 보상을 기다리면. Clerk Desk의 사무원이 수령하는 동안은 알리지 않음." };
            t["When in the evening (game hour)"] = new[] { "Когда вечером (час игры)", "Wann am Abend (Spielstunde)", "Quand le soir (heure du jeu)", "Cuándo por la tarde (hora del juego)", "Quando à noite (hora do jogo)", "Kiedy wieczorem (godzina w grze)", "Akşam ne zaman (oyun saati)", "夕方のいつ（ゲーム内の時刻）", "傍晚何时（游戏时间）", "저녁 언제(게임 시간)" };
            t["Game hour of the evening reminder, e.g. 17 = 17:00; night falls at 18:00 and the day ends at midnight."] = new[] { "Час игры для вечернего напоминания, например 17 = 17:00; ночь наступает в 18:00, день кончается в полночь.", "Spielstunde der Abend-Erinnerung, z. B. 17 = 17:00; die Nacht beginnt um 18:00, der Tag endet um Mitternacht.", "Heure du jeu du rappel du soir, p. ex. 17 = 17:00 ; la nuit tombe à 18:00 et le jour finit à minuit.", "Hora del juego del recordatorio de la tarde, p. ej. 17 = 17:00; anochece a las 18:00 y el día acaba a medianoche.", "Hora do jogo do lembrete da noite, ex. 17 = 17:00; a noite cai às 18:00 e o dia acaba à meia-noite.", "Godzina w grze wieczornego przypomnienia, np. 17 = 17:00; noc zapada o 18:00, a dzień kończy się o północy.", "Akşam hatırlatmasının oyun saati, ör. 17 = 17:00; gece 18:00'de başlar, gün gece yarısı biter.", "夕方のリマインダーのゲーム内の時刻（例: 17 = 17:00）。18:00に夜になり、真夜中に一日が終わる。", "傍晚提醒的游戏时间，例如 17 = 17:00；18:00 入夜，午夜一天结束。", "저녁 알림의 게임 시간, 예: 17 = 17:00. 18:00에 밤이 되고 자정에 하루가 끝남." };

            // A cell that repeats English tokens verbatim, as these do with action and file names,
            // still counts as a translation. Only an empty or null cell makes the lookup fall back
            // to the English key.
            t["Gamepad action that opens and closes the week, by the game's own name (LeftTrigger+LeftStick is L2+L3; None = unbound). All names: Settings.txt."] = new[] { "Действие геймпада, которое открывает и закрывает неделю, по названию игры (LeftTrigger+LeftStick — это L2+L3; None — не назначено). Все названия: Settings.txt.", "Gamepad-Aktion, die die Woche öffnet und schließt, mit dem Namen des Spiels (LeftTrigger+LeftStick ist L2+L3; None = frei). Alle Namen: Settings.txt.", "Action de manette qui ouvre et ferme la semaine, par son nom dans le jeu (LeftTrigger+LeftStick = L2+L3 ; None = aucune). Tous les noms : Settings.txt.", "Acción del mando que abre y cierra la semana, con el nombre del juego (LeftTrigger+LeftStick es L2+L3; None = sin asignar). Todos los nombres: Settings.txt.", "Ação do controle que abre e fecha a semana, pelo nome do jogo (LeftTrigger+LeftStick é L2+L3; None = sem atribuição). Todos os nomes: Settings.txt.", "Akcja pada, która otwiera i zamyka tydzień, wg nazwy z gry (LeftTrigger+LeftStick to L2+L3; None = brak). Wszystkie nazwy: Settings.txt.", "Haftayı açıp kapatan oyun kolu eylemi, oyundaki adıyla (LeftTrigger+LeftStick = L2+L3; None = atanmamış). Tüm adlar: Settings.txt.", "週を開閉するゲームパッドの操作（ゲーム内の名前。LeftTrigger+LeftStick は L2+L3、None は割り当てなし）。全名称: Settings.txt。", "打开和关闭一周的手柄操作，用游戏里的名称（LeftTrigger+LeftStick 即 L2+L3；None 为不绑定）。全部名称见 Settings.txt。", "한 주를 여닫는 게임패드 동작, 게임 속 이름으로(LeftTrigger+LeftStick은 L2+L3, None은 미지정). 모든 이름: Settings.txt." };
            t["Gamepad action that shows today's thought bubble (None = unbound). All names: Settings.txt."] = new[] { "Действие геймпада, которое показывает мысль о сегодняшнем дне (None — не назначено). Все названия: Settings.txt.", "Gamepad-Aktion, die den Gedanken zu heute zeigt (None = frei). Alle Namen: Settings.txt.", "Action de manette qui montre la pensée du jour (None = aucune). Tous les noms : Settings.txt.", "Acción del mando que muestra el pensamiento del día (None = sin asignar). Todos los nombres: Settings.txt.", "Ação do controle que mostra o pensamento do dia (None = sem atribuição). Todos os nomes: Settings.txt.", "Akcja pada, która pokazuje myśl o dzisiejszym dniu (None = brak). Wszystkie nazwy: Settings.txt.", "Bugünün düşünce balonunu gösteren oyun kolu eylemi (None = atanmamış). Tüm adlar: Settings.txt.", "今日の考えの吹き出しを出すゲームパッドの操作（None は割り当てなし）。全名称: Settings.txt。", "显示今日想法气泡的手柄操作（None 为不绑定）。全部名称见 Settings.txt。", "오늘의 생각 말풍선을 띄우는 게임패드 동작(None은 미지정). 모든 이름: Settings.txt." };

            // The es and pt cells hold the same word here. Equal cells in different columns cause
            // no clash, because each language reads only its own position.
            t["Language"] = new[] { "Язык", "Sprache", "Langue", "Idioma", "Idioma", "Język", "Dil", "言語", "语言", "언어" };
            // The codes in this text meet the table through the prefix match: "pt-br" uses the pt
            // column and "zh_cn" the zh column. "en", or any code with no prefix in Langs, falls
            // through to the English unless the file has the text.
            t["Language of this mod's texts: a code such as en, ru, pt-br, zh_cn, or your own with a file in the mod's Localization folder. Empty follows the game."] = new[] { "Язык текстов этого мода: код вроде en, ru, pt-br, zh_cn или свой, если в папке Localization мода есть файл. Пусто — язык игры.", "Sprache der Texte dieses Mods: ein Code wie en, ru, pt-br, zh_cn oder ein eigener, wenn der Ordner Localization des Mods eine Datei dafür hat. Leer folgt dem Spiel.", "Langue des textes de ce mod : un code comme en, ru, pt-br, zh_cn, ou le vôtre si le dossier Localization du mod contient un fichier. Vide : la langue du jeu.", "Idioma de los textos de este mod: un código como en, ru, pt-br, zh_cn, o el tuyo si la carpeta Localization del mod tiene un archivo. Vacío sigue al juego.", "Idioma dos textos deste mod: um código como en, ru, pt-br, zh_cn, ou o seu, se a pasta Localization do mod tiver um arquivo. Vazio segue o jogo.", "Język tekstów tego moda: kod jak en, ru, pt-br, zh_cn albo własny, jeśli folder Localization moda ma plik. Puste – język gry.", "Bu modun metinlerinin dili: en, ru, pt-br, zh_cn gibi bir kod ya da modun Localization klasöründe dosyası olan kendi kodunuz. Boşsa oyunun dilini izler.", "このModの文章の言語。en、ru、pt-br、zh_cn などのコード、またはModのLocalizationフォルダにファイルがある独自のコード。空ならゲームの言語に従います。", "本模组文字的语言：如 en、ru、pt-br、zh_cn 的代码，或模组 Localization 文件夹中有对应文件的自定义代码。留空则跟随游戏。", "이 모드 문구의 언어: en, ru, pt-br, zh_cn 같은 코드, 또는 모드의 Localization 폴더에 파일이 있는 자신의 코드. 비워 두면 게임을 따릅니다." };

            t["Keep L3 with Keeper's Lantern"] = new[] { "Оставить L3 при Keeper's Lantern", "L3 trotz Keeper's Lantern behalten", "Garder L3 avec Keeper's Lantern", "Mantener L3 con Keeper's Lantern", "Manter L3 com Keeper's Lantern", "Zostaw L3 przy Keeper's Lantern", "Keeper's Lantern varken L3'ü koru", "Keeper's Lantern があってもL3を使う", "有 Keeper's Lantern 时仍用 L3", "Keeper's Lantern이 있어도 L3 유지" };
            t["With Keeper's Lantern (Melletor's mods) its wheel is on L3 and reacts to any L3 press, so our bindings that use L3 stay off. On keeps them anyway."] = new[] { "С Keeper's Lantern (моды Melletor) на L3 его колесо, и оно реагирует на любое нажатие L3, поэтому наши привязки с L3 выключены. Включите, чтобы оставить их.", "Mit Keeper's Lantern (Melletors Mods) liegt sein Rad auf L3 und reagiert auf jeden L3-Druck, darum bleiben unsere L3-Belegungen aus. An behält sie trotzdem.", "Avec Keeper's Lantern (mods de Melletor), sa roue est sur L3 et réagit à tout appui sur L3 : nos raccourcis avec L3 restent coupés. Activé les garde quand même.", "Con Keeper's Lantern (mods de Melletor) su rueda está en L3 y responde a cualquier pulsación de L3, así que nuestras asignaciones con L3 quedan apagadas. Activado las mantiene.", "Com o Keeper's Lantern (mods do Melletor) a roda dele fica no L3 e reage a qualquer toque no L3, então nossos atalhos com L3 ficam desligados. Ligado os mantém.", "Z Keeper's Lantern (mody Melletora) jego koło jest na L3 i reaguje na każde wciśnięcie L3, więc nasze przypisania z L3 są wyłączone. Włączone je zostawia.", "Keeper's Lantern (Melletor'ın modları) varken onun çarkı L3'te ve her L3 basışına tepki verir; bu yüzden L3 kullanan atamalarımız kapalı. Açık, yine de korur.", "Keeper's Lantern（Melletorのmod）があると、そのホイールがL3にあり、どのL3入力にも反応するため、L3を使う割り当ては止まる。オンでそれでも使う。", "装有 Keeper's Lantern（Melletor 的模组）时，它的轮盘在 L3 上，任何 L3 按下都会响应，所以我们用 L3 的绑定会关闭。打开则仍然保留。", "Keeper's Lantern(Melletor의 모드)이 있으면 그 휠이 L3에 있고 모든 L3 입력에 반응하므로 L3를 쓰는 우리 지정은 꺼짐. 켜면 그래도 유지." };
            // Assigned once, this readonly field holds the same dictionary for the rest of the
            // run. The row arrays themselves stay writable and are shared by every lookup.
            Table = t;
        }
    }
}
