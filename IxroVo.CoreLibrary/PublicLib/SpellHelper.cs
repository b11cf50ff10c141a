/*
 * Converts Chinese characters to pinyin through their GB2312 codes. On first use, a sorted array
 * is built from the GB2312 code of each syllable's first character. A character's code is then
 * binary-searched to find the syllable whose first character is the largest not above it.
 * Characters outside the looked-up range come back lowercased as themselves. GetAbbreviation keeps
 * the first letter of each result, and GetFullCode joins the full syllables.
 */
using System;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 汉字拼音帮助类（GB2312一级汉字按拼音排序，以每个拼音的第一个汉字为界查找）
    /// </summary>
    public static class SpellHelper
    {
        /// <summary>
        /// Spells and FirstChars are parallel: entry i of one belongs to entry i of the other. A
        /// syllable must be added or removed in both at the same position, or every later lookup
        /// shifts.
        /// </summary>
        private static readonly string[] Spells = ("a ai an ang ao ba bai ban bang bao bei ben beng bi bian biao bie bin bing bo bu " +
            "ca cai can cang cao ce ceng cha chai chan chang chao che chen cheng chi chong chou chu chuai chuan chuang chui chun chuo ci cong cou cu cuan cui cun cuo " +
            "da dai dan dang dao de deng di dian diao die ding diu dong dou du duan dui dun duo e en er fa fan fang fei fen feng fo fou fu " +
            "ga gai gan gang gao ge gei gen geng gong gou gu gua guai guan guang gui gun guo ha hai han hang hao he hei hen heng hong hou hu hua huai huan huang hui hun huo " +
            "ji jia jian jiang jiao jie jin jing jiong jiu ju juan jue jun ka kai kan kang kao ke ken keng kong kou ku kua kuai kuan kuang kui kun kuo " +
            "la lai lan lang lao le lei leng li lia lian liang liao lie lin ling liu long lou lu lv luan lue lun luo ma mai man mang mao me mei men meng mi mian miao mie min ming miu mo mou mu " +
            "na nai nan nang nao ne nei nen neng ni nian niang niao nie nin ning niu nong nu nv nuan nue nuo o ou pa pai pan pang pao pei pen peng pi pian piao pie pin ping po pu " +
            "qi qia qian qiang qiao qie qin qing qiong qiu qu quan que qun ran rang rao re ren reng ri rong rou ru ruan rui run ruo " +
            "sa sai san sang sao se sen seng sha shai shan shang shao she shen sheng shi shou shu shua shuai shuan shuang shui shun shuo si song sou su suan sui sun suo " +
            "ta tai tan tang tao te teng ti tian tiao tie ting tong tou tu tuan tui tun tuo wa wai wan wang wei wen weng wo wu xi xia xian xiang xiao xie xin xing xiong xiu xu xuan xue xun " +
            "ya yan yang yao ye yi yin ying yo yong you yu yuan yue yun za zai zan zang zao ze zei zen zeng zha zhai zhan zhang zhao zhe zhen zheng zhi zhong zhou zhu zhua zhuai zhuan zhuang zhui zhun zhuo zi zong zou zu zuan zui zun zuo").Split(' ');

        /// <summary>
        /// 每个拼音在GB2312中的第一个汉字，与 Spells 一一对应
        /// </summary>
        private const string FirstChars = "啊埃鞍肮凹芭白斑邦苞杯奔崩逼鞭标鳖彬兵玻哺擦猜餐苍操厕层插拆搀昌超车郴撑吃充抽初揣川疮吹春戳疵聪凑粗蹿摧村磋" +
            "搭呆耽当刀德蹬堤颠碉跌丁丢东兜都端堆墩掇蛾恩而发藩坊菲芬丰佛否夫噶该干冈篙哥给根耕工钩辜刮乖棺光瑰辊锅哈骸酣夯壕呵嘿痕哼轰喉呼花槐欢荒灰荤豁" +
            "击嘉歼僵蕉揭巾荆炯揪鞠捐撅均喀开刊康考坷肯坑空抠枯夸块宽匡亏坤括垃莱蓝琅捞勒雷棱厘俩联粮撩列琳玲溜龙楼芦驴峦掠抡萝妈埋瞒芒猫么玫门萌眯棉苗蔑民明谬摸谋拇" +
            "拿氖南囊挠呢馁嫩能妮蔫娘鸟捏您柠牛脓奴女暖虐挪哦欧啪拍攀乓抛呸喷砰坯篇飘撇拼乒坡扑期掐牵枪橇切钦青琼秋趋圈缺裙然瓤饶惹壬扔日戎揉茹软蕊闰若" +
            "撒腮三桑搔瑟森僧莎筛珊墒梢奢砷声师收蔬刷摔栓霜谁吮说斯松搜嗽酸虽孙蓑塌胎坍汤掏特藤梯天挑贴厅通偷凸湍推吞拖挖歪豌汪威瘟嗡挝巫昔瞎掀相萧楔薪星兄休墟轩靴勋" +
            "压焉殃邀椰一茵英哟拥幽淤鸳曰耘匝栽咱赃遭责贼怎增扎摘瞻樟招遮珍蒸芝中舟珠抓拽专桩椎谆捉兹鬃邹租钻嘴尊昨";

        /// <summary>
        /// Built on first use from FirstChars and then reused. It is ascending because FirstChars
        /// follows GB2312 order, which Array.BinarySearch requires.
        /// </summary>
        private static int[] codes;

        /// <summary>
        /// 汉字的GB2312编码，非汉字返回0
        /// </summary>
        private static int GetCode(Encoding gb2312, char c)
        {
            byte[] bytes = gb2312.GetBytes(c.ToString());
            // The first byte is the high byte. A one-byte result, such as ASCII, yields 0, which
            // lies below codes[0] and so is never looked up.
            return bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
        }

        /// <summary>
        /// 单个字符的拼音；不在一级汉字中的字符返回其小写形式
        /// </summary>
        private static string GetSpell(char c)
        {
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            if (codes == null)
            {
                int[] list = new int[FirstChars.Length];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i] = GetCode(gb2312, FirstChars[i]);
                }
                codes = list;
            }
            int code = GetCode(gb2312, c);
            // Only codes from the first table entry up to this fixed upper bound are looked up;
            // everything else is returned as the character itself.
            if (code >= codes[0] && code <= 0xD7F9)
            {
                int index = Array.BinarySearch(codes, code);
                // When no exact match exists, BinarySearch returns the complement of the insertion
                // point, and ~index - 1 is the preceding entry. A code between codes[3] and
                // codes[4] gives ~index 4, so Spells[3]. Because code >= codes[0], the result is
                // never -1.
                return Spells[index >= 0 ? index : ~index - 1];
            }
            // Non-Chinese characters pass through lowercased, so "A张" abbreviates to "az".
            return c.ToString().ToLower();
        }

        /// <summary>
        /// 拼音首字母（小写），如 "张三" 得 "zs"
        /// </summary>
        public static string GetAbbreviation(string text)
        {
            StringBuilder sb = new StringBuilder();
            // Null text gives an empty result.
            foreach (char c in text ?? string.Empty)
            {
                sb.Append(GetSpell(c)[0]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 全拼（小写），如 "张三" 得 "zhangsan"
        /// </summary>
        public static string GetFullCode(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                sb.Append(GetSpell(c));
            }
            return sb.ToString();
        }
    }
}
