/*
 * Turns a text key into a string in the game's current language for the planner's screens. T asks
 * ExtLoc for the key first. If ExtLoc has nothing, it reads the built-in Table row in the column
 * that Index picks from ExtLoc.Lang(). If the key is in neither, it returns the key itself. F
 * passes T's result through string.Format with one argument. Index caches the last language string
 * and its column in two static fields, so the prefix search over Langs runs again only when the
 * reported language changes.
 */
using System;
using System.Collections.Generic;

namespace GK2DayPlanner {

// Локализация самого планшетного мода, берёт язык игры.
// Чужой текст не пишет по одному: сперва переиспользует готовый ключ
// из чужого файла (ExtLoc), и только если его нет, вставляет свою строку.
// Языки в порядке файлов игры: en, ru, de, fr, es, pt, pl, tr, ja, zh, ko.
internal static class L10n {
    /// <summary>
    /// A code's position in this array is the column it selects in every Table row, and only Index
    /// reads it. A new language must therefore be added here and as the same column in every row.
    /// Moving a code would make the code and the translated text point at different columns. Each
    /// entry is matched as a prefix of the language string, so short codes cover regional variants.
    /// No code here is a prefix of another, so the order of the loop never changes which one
    /// matches.
    /// </summary>
    static readonly string[] Langs = { "en", "ru", "de", "fr", "es", "pt", "pl", "tr", "ja", "zh", "ko" };

    /// <summary>
    /// Each row must hold one string per entry in Langs; a shorter row would make row[Index] throw
    /// for the later languages. Rows whose text has {0} or {1} are format strings and must be read
    /// through F or string.Format, and F supplies only {0}, so the two-placeholder EveOrders row
    /// needs a direct string.Format call.
    /// </summary>
    static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]> {
        { "Title", new[] { "The week", "Неделя", "Die Woche", "La semaine",
            "La semana", "A semana", "Tydzień", "Hafta", "一週間", "一周", "한 주" } },
        { "WheelOpen", new[] { "Open the week", "Открыть неделю", "Woche öffnen", "Ouvrir la semaine",
            "Abrir la semana", "Abrir a semana", "Otwórz tydzień", "Haftayı aç", "一週間を開く", "打开一周", "한 주 열기" } },
        { "SecToday", new[] { "Today", "Сегодня", "Heute", "Aujourd'hui", "Hoy", "Hoje", "Dziś", "Bugün", "今日", "今天", "오늘" } },
        { "SecAhead", new[] { "Ahead", "Дальше", "Danach", "Ensuite", "Después", "Depois", "Dalej", "Sonrası", "この先", "接下来", "이후" } },
        { "SecOrders", new[] { "Orders", "Заказы", "Aufträge", "Commandes", "Pedidos", "Pedidos", "Zlecenia", "Siparişler", "注文", "订单", "주문" } },
        { "NothingToday", new[] { "Nothing is tied to this day.", "К этому дню ничего не привязано.", "An diesen Tag ist nichts gebunden.",
            "Rien n'est lié à ce jour.", "Nada está ligado a este día.", "Nada está ligado a este dia.", "Nic nie jest przypisane do tego dnia.",
            "Bu güne bağlı bir şey yok.", "この日に結びついたことはありません。", "这一天没有绑定任何事。", "이 날에 묶인 일은 없습니다." } },

        { "Tomorrow", new[] { "tomorrow", "завтра", "morgen", "demain", "mañana", "amanhã", "jutro", "yarın", "明日", "明天", "내일" } },
        { "InDays", new[] { "in {0} d.", "через {0} дн.", "in {0} T.", "dans {0} j.", "en {0} d.", "em {0} d.",
            "za {0} dn.", "{0} gün sonra", "{0}日後", "{0} 天后", "{0}일 후" } },

        // Заказы
        { "NoOrders", new[] { "No orders taken.", "Заказов нет.", "Keine Aufträge.", "Aucune commande.", "No hay pedidos.",
            "Nenhum pedido.", "Brak zleceń.", "Sipariş yok.", "注文はありません。", "没有订单。", "주문이 없습니다." } },
        { "OrdersHint", new[] { "Goods go on the pallets in the Town Warehouse",
            "Товар кладётся на поддоны городского склада",
            "Waren auf die Paletten im Stadt-Lagerhaus legen",
            "Les marchandises vont sur les palettes de l'Entrepôt de la Ville",
            "La mercancía va en los palés del almacén de la ciudad",
            "A mercadoria vai nos paletes do armazém do povoado",
            "Towar kładzie się na paletach w miejskim magazynie",
            "Mallar Kasaba Ambarı'nın paletlerine konur",
            "品物は町の倉庫のパレットに置きます", "货物放在小镇仓库的托盘上", "물건은 마을 창고 팰릿에 둡니다" } },
        { "OrderUrgent", new[] { "urgent: all at once", "срочный: всё сразу", "eilig: alles auf einmal",
            "urgent : tout d'un coup", "urgente: todo de una vez", "urgente: tudo de uma vez",
            "pilne: wszystko naraz", "acil: hepsi bir seferde", "緊急: 一度に全部", "紧急：一次凑齐", "긴급: 한 번에 전부" } },
        { "OrderReady", new[] { "ready — collect", "готов — забрать", "fertig – abholen", "prête — à récupérer",
            "listo — recoger", "pronto — recolher", "gotowe — odbierz", "hazır — teslim alın", "完了 — 受け取る", "已完成 — 领取", "완료 — 수령" } },
        { "OrderOnPallets", new[] { "all there, counted tonight", "всё на месте, зачтут ночью",
            "alles da, wird heute Nacht gezählt", "tout y est, compté cette nuit", "todo listo, se cuenta esta noche",
            "tudo lá, contado esta noite", "wszystko jest, liczone tej nocy", "hepsi hazır, bu gece sayılır",
            "揃った、今夜カウント", "已齐，今晚结算", "모두 준비됨, 오늘 밤 집계" } },
        { "EveryDay", new[] { "every day", "каждый день", "jeden Tag", "chaque jour", "cada día", "todo dia",
            "codziennie", "her gün", "毎日", "每天", "매일" } },
        { "OrderCounted", new[] { "{0} counted in", "зачтено {0}", "{0} angerechnet", "{0} comptés", "{0} contados",
            "{0} contados", "zaliczono {0}", "{0} sayıldı", "{0}個 計上済み", "已计入 {0}", "{0} 반영됨" } },
        { "PadClose", new[] { "close", "закрыть", "schließen", "fermer", "cerrar", "fechar", "zamknij", "kapat",
            "閉じる", "关闭", "닫기" } },

        // Напоминания о дедлайнах
        { "EveSermon", new[] {
            "{0} is nearly over, and there's been no sermon yet",
            "{0} подходит к концу, а проповеди ещё не было",
            "{0} geht zu Ende, und es gab noch keine Predigt",
            "{0} touche à sa fin, et pas encore de sermon",
            "{0} se acaba y aún no ha habido sermón",
            "{0} está acabando e ainda não houve sermão",
            "{0} dobiega końca, a kazania jeszcze nie było",
            "{0} bitmek üzere ve henüz vaaz verilmedi",
            "{0}が終わりそうなのに、まだ説教をしていない",
            "{0}快结束了，还没有布道", "{0}이(가) 끝나 가는데 아직 설교를 하지 않았다" } },
        { "EveResurrection", new[] {
            "{0} is nearly over, and no one has been raised yet",
            "{0} подходит к концу, а воскрешения ещё не было",
            "{0} geht zu Ende, und noch niemand wurde wiederbelebt",
            "{0} touche à sa fin, et personne n'a encore été ressuscité",
            "{0} se acaba y aún no se ha resucitado a nadie",
            "{0} está acabando e ninguém foi ressuscitado ainda",
            "{0} dobiega końca, a nikogo jeszcze nie wskrzeszono",
            "{0} bitmek üzere ve henüz kimse diriltilmedi",
            "{0}が終わりそうなのに、まだ誰も復活させていない",
            "{0}快结束了，还没有复活任何人", "{0}이(가) 끝나 가는데 아직 아무도 부활시키지 않았다" } },
        { "EveOrders", new[] {
            "{0} is nearly over: free order slots: {1}",
            "{0} подходит к концу: свободных мест для заказов: {1}",
            "{0} geht zu Ende: freie Auftragsplätze: {1}",
            "{0} touche à sa fin : emplacements de commande libres : {1}",
            "{0} se acaba: huecos de pedido libres: {1}",
            "{0} está acabando: vagas de pedido livres: {1}",
            "{0} dobiega końca: wolne miejsca na zlecenia: {1}",
            "{0} bitmek üzere: boş sipariş yeri: {1}",
            "{0}が終わりそう。空いている注文枠: {1}",
            "{0}快结束了：空闲订单位：{1}", "{0}이(가) 끝나 간다. 빈 주문 칸: {1}" } },
        { "EvePrMachine", new[] {
            "{0} is nearly over, and the PR Machine isn't running",
            "{0} подходит к концу, а ПиАР-машина не запущена",
            "{0} geht zu Ende, und die PR-Maschine läuft nicht",
            "{0} touche à sa fin, et la machine de RP ne tourne pas",
            "{0} se acaba y la máquina de RR. PP. no está en marcha",
            "{0} está acabando e a máquina de RP não está ligada",
            "{0} dobiega końca, a maszyna PR nie działa",
            "{0} bitmek üzere ve PR makinesi çalışmıyor",
            "{0}が終わりそうなのに、PRマシンが動いていない",
            "{0}快结束了，恐慌消减机还没运转", "{0}이(가) 끝나 가는데 PR 장치가 돌아가지 않는다" } },
        { "EveBattle", new[] {
            "{0} is nearly over, and there's been no battle yet",
            "{0} подходит к концу, а битвы ещё не было",
            "{0} geht zu Ende, und es gab noch keine Schlacht",
            "{0} touche à sa fin, et pas encore de bataille",
            "{0} se acaba y aún no ha habido batalla",
            "{0} está acabando e ainda não houve batalha",
            "{0} dobiega końca, a bitwy jeszcze nie było",
            "{0} bitmek üzere ve henüz savaş olmadı",
            "{0}が終わりそうなのに、まだ戦っていない",
            "{0}快结束了，还没有战斗", "{0}이(가) 끝나 가는데 아직 전투를 하지 않았다" } },
        { "EveTears", new[] {
            "Tomorrow is Envy, and the Goddess's blue crystals are still waiting: no new ones until they're picked up",
            "Завтра Зависть, а синие кристаллы у Богини ещё лежат: новых не будет, пока их не заберёте",
            "Morgen ist Neid, und die blauen Kristalle der Göttin liegen noch da: neue gibt es erst, wenn sie aufgehoben sind",
            "Demain c'est Jalousie, et les cristaux bleus de la Déesse attendent encore : pas de nouveaux tant qu'ils ne sont pas ramassés",
            "Mañana es Envidia y los cristales azules de la Diosa siguen ahí: no habrá nuevos hasta recogerlos",
            "Amanhã é Inveja e os cristais azuis da Deusa ainda estão lá: não haverá novos até recolhê-los",
            "Jutro Zawiść, a niebieskie kryształy Bogini wciąż leżą: nowych nie będzie, dopóki ich nie zabierzesz",
            "Yarın Kıskançlık ve Tanrıça'nın mavi kristalleri hâlâ orada: alınmadan yenileri gelmez",
            "明日は嫉妬の日。女神の青い結晶がまだ残っている。拾うまで新しいものは出ない",
            "明天是嫉妒日，女神的蓝水晶还没拿：拿走之前不会有新的",
            "내일은 질투의 날인데 여신의 푸른 수정이 아직 남아 있다. 줍기 전엔 새로 생기지 않는다" } },
        { "EveCorpses", new[] {
            "{0} is nearly over: today is the only day this week to change Agatha's corpse count",
            "{0} подходит к концу: только сегодня на этой неделе можно изменить число трупов у Агаты",
            "{0} geht zu Ende: nur heute kann man diese Woche Agathas Leichenzahl ändern",
            "{0} touche à sa fin : seul jour de la semaine pour changer le nombre de cadavres avec Agatha",
            "{0} se acaba: hoy es el único día de la semana para cambiar con Ágata el número de cadáveres",
            "{0} está acabando: hoje é o único dia da semana para mudar com a Agatha o número de corpos",
            "{0} dobiega końca: tylko dziś w tym tygodniu Agatha przyjmie nową liczbę zwłok",
            "{0} bitmek üzere: Agatha'nın ceset sayısını bu hafta yalnızca bugün değiştirebilirsiniz",
            "{0}が終わりそう。アガサに頼む死体の数を変えられるのは今週は今日だけ",
            "{0}快结束了：本周只有今天能更改阿加莎送来的尸体数量",
            "{0}이(가) 끝나 간다. 이번 주에 애거서의 시체 수를 바꿀 수 있는 날은 오늘뿐이다" } },
        { "EveRewards", new[] {
            "Finished town orders wait at the order board: {0}",
            "У доски заказов ждут выполненные заказы: {0}",
            "An der Auftragstafel warten fertige Aufträge: {0}",
            "Des commandes terminées attendent au tableau : {0}",
            "Pedidos terminados esperan en el tablón: {0}",
            "Pedidos concluídos esperam no quadro: {0}",
            "Przy tablicy czekają wykonane zlecenia: {0}",
            "Panoda tamamlanmış siparişler bekliyor: {0}",
            "注文ボードで完了した注文が待っている: {0}",
            "订单板上有已完成的订单待领取：{0}",
            "주문 게시판에서 완료된 주문이 기다린다: {0}" } },
        { "HudTip", new[] { "Click: open the week", "Клик: открыть неделю", "Klick: Woche öffnen",
            "Clic : ouvrir la semaine", "Clic: abrir la semana", "Clique: abrir a semana",
            "Klik: otwórz tydzień", "Tıklayın: haftayı açın", "クリック：週を開く", "点击：打开一周", "클릭: 한 주 열기" } },
        { "BubbleOrdersReady", new[] { "An order is ready to hand in", "Заказ готов к сдаче",
            "Ein Auftrag ist fertig", "Une commande est prête", "Un pedido está listo", "Um pedido está pronto",
            "Zlecenie gotowe do oddania", "Bir sipariş teslime hazır", "注文を渡せます", "有订单可以交付", "넘길 주문이 있습니다" } },
        { "BubbleOrdersUrgent", new[] { "{0} urgent order still short", "Срочный заказ ещё не собран: {0}",
            "{0} eiliger Auftrag noch offen", "{0} commande urgente incomplète", "{0} pedido urgente incompleto",
            "{0} pedido urgente incompleto", "{0} pilne zlecenie niegotowe", "{0} acil sipariş eksik", "緊急の注文が{0}件 未達",
            "{0} 个紧急订单还差货", "긴급 주문 {0}건 미완" } },
        { "BubbleOrdersOpen", new[] { "{0} order still open", "Открытых заказов: {0}", "{0} Auftrag noch offen",
            "{0} commande en cours", "{0} pedido pendiente", "{0} pedido em aberto", "{0} zlecenie w toku", "{0} sipariş açık",
            "注文が{0}件 進行中", "{0} 个订单进行中", "진행 중인 주문 {0}건" } },

        // Грехи игры
        { "SinPride", new[] { "Pride", "Гордыня", "Stolz", "Orgueil", "Orgullo", "Orgulho", "Pycha", "Kibir", "傲慢", "傲慢", "자만" } },
        { "SinLust", new[] { "Lust", "Похоть", "Lust", "Luxure", "Lujuria", "Luxúria", "Nieczystość", "Şehvet", "色欲", "色欲", "색욕" } },
        { "SinGluttony", new[] { "Gluttony", "Чревоугодие", "Völlerei", "Gourmandise", "Gula", "Gula", "Łakomstwo", "Oburluk", "暴食", "暴食", "식욕" } },
        { "SinEnvy", new[] { "Envy", "Зависть", "Neid", "Jalousie", "Envidia", "Inveja", "Zawiść", "Kıskançlık", "嫉妬", "嫉妒", "질투" } },
        { "SinWrath", new[] { "Wrath", "Гнев", "Zorn", "Colère", "Ira", "Ira", "Gniew", "Öfke", "憤怒", "愤怒", "분노" } },
        { "SinSloth", new[] { "Sloth", "Уныние", "Trägheit", "Paresse", "Pereza", "Preguiça", "Lenistwo", "Tembellik", "怠惰", "懒惰", "나태" } },

        // Список событий
        { "ActOrders", new[] { "Town orders", "Городские заказы", "Stadtaufträge", "Commandes de la ville",
            "Pedidos de la ciudad", "Pedidos do povoado", "Zlecenia miasta", "Kasaba siparişleri", "町の注文",
            "城镇订单", "마을 주문" } },
        { "ActOrdersD", new[] { "New orders can be taken, and every vendor's weekly happiness limit resets.",
            "Можно взять новые заказы, и у каждого торговца сбрасывается недельный лимит счастья.",
            "Neue Aufträge sind zu haben, und das Wochenlimit an Zufriedenheit jedes Händlers wird zurückgesetzt.",
            "De nouvelles commandes sont disponibles, et la limite hebdomadaire de satisfaction de chaque marchand est remise à zéro.",
            "Se pueden tomar nuevos pedidos y se reinicia el límite semanal de felicidad de cada vendedor.",
            "Dá para pegar novos pedidos, e o limite semanal de felicidade de cada vendedor é zerado.",
            "Można wziąć nowe zlecenia, a tygodniowy limit zadowolenia każdego kupca się zeruje.",
            "Yeni siparişler alınabilir ve her satıcının haftalık mutluluk sınırı sıfırlanır.",
            "新しい注文を受けられ、各商人の週の幸福度上限がリセットされます。",
            "可以接新订单，每个商人的每周幸福上限也会重置。",
            "새 주문을 받을 수 있고, 각 상인의 주간 행복 한도가 초기화됩니다." } },
        { "ActSermon", new[] { "Sermon at the church", "Проповедь в церкви", "Predigt in der Kirche",
            "Sermon à l'église", "Sermón en la iglesia", "Sermão na igreja", "Kazanie w kościele", "Kilisede vaaz",
            "教会での説教", "在教堂布道", "교회 설교" } },
        { "ActResurrection", new[] { "Raising zombies", "Воскрешение зомби", "Zombies wiederbeleben",
            "Résurrection de zombies", "Resucitar zombis", "Ressuscitar zumbis", "Wskrzeszanie zombie", "Zombi diriltme",
            "ゾンビの復活", "复活僵尸", "좀비 부활" } },
        { "ActResurrectionD", new[] { "The storm powers the tower, so have everything ready in advance.",
            "Гроза питает башню — приготовьте всё заранее.", "Das Gewitter speist den Turm, also halte alles vorher bereit.",
            "L'orage alimente la tour : préparez tout à l'avance.", "La tormenta alimenta la torre: ten todo listo de antemano.",
            "A tempestade alimenta a torre: tenha tudo pronto antes.", "Burza zasila wieżę – przygotuj wszystko zawczasu.",
            "Fırtına kuleyi besler, her şeyi önceden hazırlayın.", "雷雨が塔に電力を送るので、あらかじめ全部そろえておきましょう。",
            "雷暴为塔供能，事先把东西都备好。", "폭풍이 탑에 전력을 공급하니 미리 모두 준비해 두세요." } },
        { "ActShip", new[] { "Merchant ship at the pier", "Купеческое судно у причала", "Handelsschiff am Hauptkai",
            "Navire marchand au quai", "Barco mercante en el muelle", "Navio mercante no cais", "Statek kupiecki przy pirsie",
            "İskelede ticaret gemisi", "桟橋に商船", "码头有商船", "부두에 상선" } },
        { "ActShipD", new[] { "New exotic goods.", "Новые экзотические товары.", "Neue exotische Waren.",
            "De nouvelles marchandises exotiques.", "Nuevas mercancías exóticas.", "Novas mercadorias exóticas.",
            "Nowe egzotyczne towary.", "Yeni egzotik mallar.", "新しい異国の品が入ります。", "有新的异域货物。", "새 이국 물품이 들어옵니다." } },
        { "ActPrMachine", new[] { "PR Machine", "ПиАР-машина", "PR-Maschine", "Machine de RP", "Máquina de RP",
            "Máquina de RP", "Maszyna PR", "PR makinesi", "PRマシン", "恐慌消减机", "PR 장치" } },
        { "ActPrMachineD", new[] { "Load newspapers and charged hypno devices to raise the week's limit.",
            "Заложите газеты и заряженные гипно-гаджеты, чтобы поднять недельный лимит.",
            "Zeitungen und aufgeladene Hypno-Geräte einlegen, um das Wochenlimit zu heben.",
            "Chargez journaux et hypno-bidules chargés pour relever la limite de la semaine.",
            "Carga periódicos e hipnodispositivos cargados para subir el límite de la semana.",
            "Coloque jornais e hipno dispositivos carregados para elevar o limite da semana.",
            "Włóż gazety i naładowane hipnourządzenia, by podnieść limit tygodnia.",
            "Haftanın sınırını yükseltmek için gazete ve şarjlı hipnomatikleri yerleştirin.",
            "新聞とチャージした催眠装置を入れて、週の上限を上げましょう。",
            "放入报纸和充能的催眠装置，提高本周上限。",
            "신문과 충전한 최면 장치를 넣어 주간 한도를 올리세요." } },
        { "ActBattle", new[] { "Battle", "Бой", "Kampf", "Combat", "Combate", "Combate", "Walka", "Savaş", "戦闘", "战斗", "전투" } },
        { "ActLooters", new[] { "Looters take orders", "Мародёры принимают заказы", "Plünderer nehmen Aufträge an",
            "Les pillards prennent les commandes", "Los saqueadores aceptan pedidos", "Os saqueadores aceitam pedidos",
            "Grabieżcy przyjmują zamówienia", "Yağmacılar sipariş alıyor", "泥棒が注文を受け付ける", "劫掠者接受订单", "약탈자가 주문을 받습니다" } },
        { "ActLootersShort", new[] { "Looters' orders", "Заказы мародёров", "Plünderer-Aufträge", "Commandes des pillards",
            "Pedidos de saqueadores", "Pedidos dos saqueadores", "Zamówienia grabieżców", "Yağmacı siparişleri",
            "泥棒への注文", "劫掠者订单", "약탈자 주문" } },
        { "ActLootersD", new[] { "Davy the Dagger in the Dockside Club, for looter keys.",
            "Дейви Кинжал в «Портовом клубе», за ключи мародёров.", "Davey der Dolch im Hafen-Club, gegen Plündererschlüssel.",
            "Davy la Dague au Club des Docks, contre des Clés des Pillards.", "Davey Dagas en el Club Dársena, a cambio de llaves de saqueador.",
            "Orlando, Olha a Faca, no Clube do Cais, em troca de chaves.", "Dźgający Davy w klubie portowym, za klucze grabieżców.",
            "Rıhtım Kulübü'nde Hançer Davy, yağmacı anahtarları karşılığında.", "パブ⊙ミナトのダガーの達人デイヴィー。泥棒のカギと引き換え。",
            "码头俱乐部的匕首戴维，用劫掠者钥匙交换。", "부둣가 클럽의 단검잡이 데비, 약탈자 열쇠로." } },
        { "ActCorpses", new[] { "Order corpses for the week", "Заказ трупов на неделю", "Leichen für die Woche bestellen",
            "Commander les cadavres de la semaine", "Pedir los cadáveres de la semana", "Encomendar os corpos da semana",
            "Zamówienie zwłok na tydzień", "Haftalık ceset siparişi", "今週の死体を注文", "订购本周的尸体", "이번 주 시체 주문" } },
        { "ActCorpsesShort", new[] { "Corpse order", "Заказ трупов", "Leichenbestellung", "Commande de cadavres",
            "Pedido de cadáveres", "Pedido de corpos", "Zamówienie zwłok", "Ceset siparişi", "死体の注文", "尸体订单", "시체 주문" } },
        { "ActCorpsesD", new[] { "Agatha at the Crossroads.", "Агата на перекрёстке.", "Agatha an der Kreuzung.",
            "Agatha au Carrefour.", "Ágata en el cruce.", "Agatha na Encruzilhada.", "Agatha na rozdrożach.",
            "Dört Yol Ağzı'nda Agatha.", "十字路のアガサ。", "十字路口的阿加莎。", "갈림길의 애거서." } },
        { "ActNewPeople", new[] { "New people: green scrolls to Linda", "Новые жители: зелёные свитки Линде",
            "Neue Personen: grüne Schriftrollen zu Linda", "Nouveaux citoyens : Parchemins Verts à Linda",
            "Gente nueva: pergaminos verdes a Linda", "Gente nova: pergaminhos de residência para Linda",
            "Nowi ludzie: zielone zwoje dla Lindy", "Yeni insanlar: yeşil parşömenler Linda'ya", "新しい住民: グリーンの巻物をリンダへ",
            "新人：把绿卷轴交给琳达", "새로운 주민: 녹색 두루마리를 린다에게" } },
        { "ActNewPeopleShort", new[] { "Green scrolls", "Зелёные свитки", "Grüne Schriftrollen", "Parchemins Verts",
            "Pergaminos verdes", "Pergaminhos de residência", "Zielone zwoje", "Yeşil parşömenler", "グリーンの巻物",
            "绿卷轴", "녹색 두루마리" } },
        { "ActNewPeopleD", new[] { "Raises town reputation and the happiness limit.", "Растят репутацию горожан и лимит счастья.",
            "Hebt das Ansehen der Bürger und das Glückslimit.", "Augmente la réputation des citoyens et la limite de bonheur.",
            "Sube la reputación ciudadana y el límite de felicidad.", "Aumenta a reputação dos cidadãos e o limite de felicidade.",
            "Podnosi reputację mieszkańców i limit szczęścia.", "Vatandaş itibarını ve mutluluk sınırını artırır.",
            "住民の評判と幸福度の上限が上がります。", "提升居民声望和幸福上限。", "주민 평판과 행복 한도가 올라갑니다." } },

        { "UntilNight", new[] { "night in {0}", "до ночи {0}", "Nacht in {0}", "nuit dans {0}", "noche en {0}",
            "noite em {0}", "noc za {0}", "geceye {0}", "夜まで {0}", "距夜晚 {0}", "밤까지 {0}" } },
        { "UntilDay", new[] { "dawn in {0}", "до утра {0}", "Morgen in {0}", "aube dans {0}", "amanecer en {0}",
            "amanhecer em {0}", "świt za {0}", "sabaha {0}", "朝まで {0}", "距天亮 {0}", "아침까지 {0}" } },
        { "RealMin", new[] { "~{0} min", "~{0} мин", "~{0} Min.", "~{0} min", "~{0} min", "~{0} min", "~{0} min", "~{0} dk",
            "約{0}分", "约{0}分钟", "약 {0}분" } },
        { "RealLessMin", new[] { "<1 min", "<1 мин", "<1 Min.", "<1 min", "<1 min", "<1 min", "<1 min", "<1 dk",
            "1分未満", "不到1分钟", "1분 미만" } },

        // Сборник слёз Богини
        { "ActTears", new[] { "The Goddess weeps blue crystals", "Богиня плачет синими кристаллами",
            "Die Göttin weint blaue Kristalle", "La Déesse pleure des cristaux bleus", "La Diosa llora cristales azules",
            "A Deusa chora cristais azuis", "Bogini płacze niebieskimi kryształami", "Tanrıça mavi kristaller ağlıyor",
            "女神が青いクリスタルの涙を流す", "女神流下蓝色水晶之泪", "여신이 푸른 수정 눈물을 흘립니다" } },
        { "ActTearsShort", new[] { "Blue crystals", "Синие кристаллы", "Blaue Kristalle", "Cristaux bleus",
            "Cristales azules", "Cristais azuis", "Niebieskie kryształy", "Mavi kristaller", "青いクリスタル",
            "蓝色水晶", "푸른 수정" } },
        { "ActTearsD", new[] { "At her swamp statue, for zombie collars.", "У статуи на болоте, для ошейников зомби.",
            "An ihrer Statue im Sumpf, für Zombie-Halsbänder.", "À sa statue du marais, pour les colliers de zombie.",
            "En su estatua del pantano, para collares de zombi.", "Na estátua dela no pântano, para lapelas de zumbi.",
            "Przy jej posągu na bagnach, na obroże zombie.", "Bataklıktaki heykelinde, zombi tasmaları için.",
            "沼の女神像のそば。ゾンビの首輪に使います。", "在沼泽的女神像旁，用于僵尸项圈。",
            "늪의 여신상 옆. 좀비 칼라에 쓰입니다." } },
        { "TearsWaiting", new[] { "Blue crystals are waiting at the Goddess", "У Богини лежат синие кристаллы",
            "Bei der Göttin liegen blaue Kristalle", "Des cristaux bleus attendent chez la Déesse",
            "Hay cristales azules junto a la Diosa", "Há cristais azuis junto à Deusa", "U Bogini czekają niebieskie kryształy",
            "Tanrıça'nın yanında mavi kristaller var", "女神のもとに青いクリスタルが残っています", "女神那里还有蓝色水晶",
            "여신 곁에 푸른 수정이 남아 있습니다" } },
    };

    /// <summary>
    /// The language string seen on the last Index read. It starts as null, so the first read with a
    /// non-null language string always differs from it and runs the search.
    /// </summary>
    static string _lang;
    /// <summary>
    /// The column found for _lang. It keeps its default of 0, the English column, until the first
    /// search. It is only ever set to 0 or to a loop index below Langs.Length, so it is always a
    /// valid column for a full row.
    /// </summary>
    static int _idx;

    /// <summary>
    /// Returns a column index from 0 to Langs.Length - 1 for the current game language. T reads it
    /// once per lookup, and other code can read it to pick a column of its own. Only the prefix
    /// search is cached. The language itself is asked for on every read, so a language switch takes
    /// effect on the next lookup without any reset call.
    /// </summary>
    public static int Index {
        get {
            // This call runs on every Index read, even when nothing has changed, because the cache
            // check needs the current value to compare with _lang.
            string l = ExtLoc.Lang();
            // String != compares contents, so an equal string returned as a new object still hits
            // the cache. The search below runs only when the text of the language actually differs
            // from the last one seen.
            if (l != _lang) {
                // _lang is stored before the search. If the search finds no match, the same
                // unknown language string is then served from the cache as column 0, without
                // searching again.
                _lang = l;
                // Resetting to 0 before the search makes an unmatched language fall back to the
                // English column. Without it, the previous language's column would stay, and an
                // unknown language would show whichever language was active before.
                _idx = 0;
                // This is a linear scan over the codes, and break keeps the first match. For
                // example, "zh-Hans" fails on the first nine codes and matches "zh" at i = 9, so
                // T("SecToday") gives "今天".
                for (int i = 0; i < Langs.Length; i++) {
                    // StartsWith(string) is case-sensitive here. "pt-BR" matches "pt" at i = 5, so
                    // SecToday reads "Hoje". A string such as "RU" or "it" matches none and keeps
                    // column 0, which is English.
                    if (l.StartsWith(Langs[i])) { _idx = i; break; }
                }
            }
            // On a cache hit this returns the stored column without looping, so repeated lookups
            // in the same language cost one ExtLoc.Lang() call and one string comparison.
            return _idx;
        }
    }

    /// <summary>
    /// Resolves a key in three steps. An external string wins, then this language's Table cell,
    /// then the raw key. A key found externally therefore overrides the built-in row of the same
    /// name for every language. The result is never null when a Table row is used and row[0] is
    /// non-null. For example, with the language "fr" and no external entry, T("PadClose") returns
    /// "fermer".
    /// </summary>
    public static string T(string key) {
        // This is filled by ExtLoc.TryGet and is read only when that call reports success.
        string external;
        // On a hit, neither Index nor Table is touched, and the external text is returned as it
        // is. It is not checked for emptiness here, unlike the Table cell further down.
        if (ExtLoc.TryGet(key, out external)) return external;   // ключ уже есть в игре или другом моде
        // This receives the row for key when TryGetValue finds one. It is used only after a
        // successful lookup.
        string[] row;
        // A key that is in neither ExtLoc nor Table comes back unchanged, so a misspelled key
        // shows its own name on screen instead of throwing. For example, T("Missing") returns
        // "Missing". Passed through F, such a key has no placeholders and also comes back as it
        // is.
        if (!Table.TryGetValue(key, out row)) return key;
        // Index is read once here, so the column is fixed for this lookup even if the language
        // changes during it. With Index = 1, T("Tomorrow") gives "завтра".
        string s = row[Index];
        // Guards against a null or empty cell in one language column; for example, an empty ko
        // cell shows the en text. row[0] itself is not checked, so an empty English cell returns
        // empty.
        return string.IsNullOrEmpty(s) ? row[0] : s;
    }

    /// <summary>
    /// Fills {0} of T(key) with arg. F("InDays", 3) gives "in 3 d." in English and "через 3 дн." in
    /// Russian. A null arg formats as an empty string. Whatever T returns, including external text,
    /// must be a valid format string, or string.Format throws FormatException. One result can be
    /// the argument of another. F("UntilNight", F("RealMin", 5)) gives "night in ~5 min" in
    /// English.
    /// </summary>
    public static string F(string key, object arg) { return string.Format(T(key), arg); }
}

}
